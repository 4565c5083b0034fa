/*
 * Serializable record of one comment: text, author name and email, id, UTC creation and
 * last-update times, and hidden/deleted flags. Read-only views give the two times converted to the
 * module's current time zone.
 */
using System;
using System.Web;
using System.Xml.Serialization;

namespace TelbeTro.SiteNOTE.Articles.Classes
{
    [Serializable]
    public class Comment
    {

        public string Content { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public Guid ID { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastUpdate { get; set; }
        public bool Hided { get; set; }
        public bool Deleted { get; set; }


        public Comment()
        {
            // Each new instance gets a fresh Guid and the current UTC time, so callers such as
            // CommentControl.AddComment set only the content and author.
            CreationDate = DateTime.Now.ToUniversalTime();
            ID = Guid.NewGuid();
        }


        public DateTime LocalCreationDate
        {
            get
            {
                return Utils.ConvertToCultureDate(this.CreationDate);
            }
        }

        public DateTime LocalLastUpdate
        {
            get
            {
                return Utils.ConvertToCultureDate(this.LastUpdate);
            }
        }

    }
}
