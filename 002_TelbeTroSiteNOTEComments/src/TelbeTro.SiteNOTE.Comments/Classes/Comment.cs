using System;

namespace TelbeTro.SiteNOTE.Comments.Classes
{
    /// <summary>
    /// A comment on a subject (a video, a page...).
    /// </summary>
    public class Comment
    {
        public Guid ID { get; set; }
        public Guid SubjectID { get; set; }
        public string Content { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        /// <summary>Creation date, in UTC.</summary>
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Converts with the server's own time zone, not the site's configured one. A CreationDate
        /// of Kind Local comes back unchanged; Utc and Unspecified values are both treated as UTC.
        /// </summary>
        public DateTime LocalCreationDate
        {
            get { return CreationDate.ToLocalTime(); }
        }
    }

    /// <summary>
    /// Texts and formats of a comments list.
    /// </summary>
    public class CommentsInfo
    {
        /// <summary>
        /// "g" is the culture's short date and short time pattern. An empty CommentSummaryTemplate
        /// selects the default view in CommentSummary.
        /// </summary>
        public CommentsInfo()
        {
            DateFormat = "g";
            DeleteCommentButtonAlert = "Delete this comment?";
            CommentSummaryTemplate = "";
            CommentSummaryCreationDateText = "Posted on %creationDate%";
        }

        public string DateFormat { get; set; }
        public string DeleteCommentButtonAlert { get; set; }
        /// <summary>HTML with %content%, %creationDate% and %userInfos%; empty for the default view.</summary>
        public string CommentSummaryTemplate { get; set; }
        public string CommentSummaryCreationDateText { get; set; }
    }
}
