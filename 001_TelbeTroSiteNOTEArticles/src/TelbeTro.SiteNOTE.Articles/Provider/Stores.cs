using System.Collections.Generic;
using System.IO;
using TelbeTro.SiteNOTE.Articles.Classes;
using TelbeTro.SiteNote.Articles.Classes;

namespace TelbeTro.SiteNOTE.Articles.Provider
{
    /// <summary>The posts of one web part: post_&lt;Id&gt;.xml in its folder.</summary>
    internal class PostsStore : Persistable<List<Post>>
    {
        /// <summary>
        /// info.Id keeps the posts of different web parts apart when they share a folder.
        /// </summary>
        public PostsStore(ArticleInfo info)
            : base(Path.Combine(info.AbsoluteDirectoryPath, "post_" + info.Id + ".xml"))
        {
        }
    }

    /// <summary>The comments of one post: comment_&lt;Id&gt;_&lt;postId&gt;.xml in the part's folder.</summary>
    internal class CommentsStore : Persistable<List<Comment>>
    {
        /// <summary>
        /// Ties the comment file to both the web part and the post Guid.
        /// </summary>
        public CommentsStore(ArticleInfo info, System.Guid postId)
            : base(Path.Combine(info.AbsoluteDirectoryPath, "comment_" + info.Id + "_" + postId + ".xml"))
        {
        }
    }

    /// <summary>The follow-ups of one post: followup_&lt;Id&gt;_&lt;postId&gt;.xml in the part's folder.</summary>
    internal class FollowUpsStore : Persistable<List<FollowUp>>
    {
        /// <summary>
        /// Same naming as comments, with a followup_ prefix.
        /// </summary>
        public FollowUpsStore(ArticleInfo info, System.Guid postId)
            : base(Path.Combine(info.AbsoluteDirectoryPath, "followup_" + info.Id + "_" + postId + ".xml"))
        {
        }
    }
}
