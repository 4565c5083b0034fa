/*
 * Serializable post record: title, content, an optional stick order, author, id, UTC creation and
 * update times, a comment count and a last-comment time. New posts get a fresh Guid and the
 * current UTC time. LocalCreationDate and LocalLastUpdate convert the stored times through Utils,
 * while LastComment is returned unconverted.
 */
using System;
using System.Web;
using System.Xml.Serialization;
using TelbeTro.SiteNOTE.Articles.Provider;


namespace TelbeTro.SiteNOTE.Articles.Classes
{
    [Serializable]
    public class Post
    {
        public string Content { get; set; }
        public string Title { get; set; }
        public int? StickOrder { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public Guid ID { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastUpdate { get; set; }
        public int NbComments { get; set; }
        
        
        public DateTime LastComment { get; set; }
       
        
        public Post()
        {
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
