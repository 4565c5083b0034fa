/*
 * Converts stored UTC dates into the time zone that ArticlesModule.Init received, and declares a
 * single-use, assembly-level attribute that carries a Type.
 */
using System;
using System.Web;

namespace TelbeTro.SiteNOTE.Articles.Classes
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    internal sealed class SiteNoteModuleAttribute : Attribute
    {
        public Type Type { get; set; }
    }


    public class Utils
    {

        public static TimeZoneInfo GetCurrentTimeZone()
        {
            return ArticlesModule.CurrentTimeZone;
        }

        public static DateTime ConvertToCultureDate(DateTime dateTime)
        {
            // With no time zone set, or for an unset DateTime.MinValue, the value comes back
            // unshifted.
            if (GetCurrentTimeZone() == null || dateTime == DateTime.MinValue) return dateTime;

            DateTime local = TimeZoneInfo.ConvertTime(dateTime, GetCurrentTimeZone());
            return local;
        }
    }
}
