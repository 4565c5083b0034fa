/*
 * Offers an Init entry point through a name-to-delegate dictionary. The time zone passed to Init
 * is kept in a static field shared by every instance, and Utils.ConvertToCultureDate reads it
 * through CurrentTimeZone.
 */
using TelbeTro.SiteNote.Hierarchy;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace TelbeTro.SiteNOTE.Articles.Classes
{
    public class ArticlesModule
    {

        public void LoadInterface(IDictionary<string, object> loadTo, IDictionary<string, Type> prototype)
        {
            // Init, as an Action<TimeZoneInfo>, is the only member offered.
            LoadMethod<Action<TimeZoneInfo>>("Init", Init, loadTo, prototype);
        }


        private static void LoadMethod<T>(string name, T member, IDictionary<string, object> loadTo, IDictionary<string, Type> prototype)
        {
            Type elementType;
            // The delegate is added only when the prototype lists the name with exactly the type
            // T. A missing name or a different delegate type leaves loadTo unchanged.
            if (prototype.TryGetValue(name, out elementType) && typeof(T) == elementType)
            {
                loadTo.Add(name, member);
            }
        }

        public void Init(TimeZoneInfo timeZone)
        {
            currentTimeZone = timeZone;
        }

        /// <summary>
        /// Null until Init runs, and the latest Init call sets it for the whole application domain.
        /// </summary>
        private static TimeZoneInfo currentTimeZone;
        public static TimeZoneInfo CurrentTimeZone { get { return currentTimeZone; } }
    }
}
