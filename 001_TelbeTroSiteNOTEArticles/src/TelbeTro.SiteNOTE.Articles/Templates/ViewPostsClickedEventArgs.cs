/*
 * Event data carrying the user name supplied when the event is raised.
 */
using System;

namespace TelbeTro.SiteNOTE.Articles.Templates
{
    public class ViewPostsClickedEventArgs : EventArgs
    {
        public string UserName { get; set; }
        public ViewPostsClickedEventArgs(string pUsername)
        {
            UserName = pUsername;
        }
    }
}
