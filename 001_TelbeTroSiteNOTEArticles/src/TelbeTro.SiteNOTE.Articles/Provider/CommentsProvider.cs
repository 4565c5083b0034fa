/*
 * Reads and changes the comments of one post. The comments live in their own file, and the post
 * record keeps a comment count and the latest comment date. Every call holds PostsProvider.Lock,
 * the same lock used by posts and follow-ups, so no file is read while another call is rewriting
 * it. A change loads the comments, applies an edit, saves them, then reloads the posts and
 * recomputes the post's NbComments and LastComment from the saved list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelbeTro.SiteNOTE.Articles.Classes;

namespace TelbeTro.SiteNOTE.Articles.Provider
{
    /// <summary>
    /// The comments of a post; adding or deleting one keeps the post's NbComments and LastComment.
    /// </summary>
    public class CommentsProvider
    {
        public static IEnumerable<Comment> GetComments(ArticleInfo info, Guid postId)
        {
            lock (PostsProvider.Lock)
                return new CommentsStore(info, postId).Value;
        }

        public static Comment GetComment(ArticleInfo info, Guid postId, Guid id)
        {
            // FirstOrDefault returns null when no comment has that ID.
            return GetComments(info, postId).FirstOrDefault(c => c.ID == id);
        }

        public static void Add(ArticleInfo info, Guid postId, Comment comment, bool notify)
        {
            Change(info, postId, comments => comments.Add(comment));
        }

        public static void Delete(ArticleInfo info, Guid postId, Comment comment, bool notify)
        {
            // A null comment changes nothing and writes no file.
            if (comment != null)
                Change(info, postId, comments => comments.RemoveAll(c => c.ID == comment.ID));
        }

        /// <summary>
        /// The comments file is saved before the post is looked up. If the post is gone, the
        /// comments are still written and no post record changes.
        /// </summary>
        private static void Change(ArticleInfo info, Guid postId, Action<List<Comment>> change)
        {
            lock (PostsProvider.Lock)
            {
                CommentsStore store = new CommentsStore(info, postId);
                change(store.Value);
                store.Save();
                PostsStore posts = new PostsStore(info);
                Post post = posts.Value.Find(p => p.ID == postId);
                if (post == null)
                    return;
                post.NbComments = store.Value.Count;
                // For example, comments created at 10:00 and 12:00 give LastComment 12:00, and an
                // empty list gives DateTime.MinValue.
                post.LastComment = store.Value.Count == 0 ? DateTime.MinValue : store.Value.Max(c => c.CreationDate);
                posts.Save();
            }
        }
    }
}
