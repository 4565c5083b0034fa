/*
 * Reads and changes the posts of one web part, all kept in a single posts file. Each call loads
 * the file again through PostsStore, and every write rewrites the whole list. The static Lock
 * serializes these loads and saves, and the comments and follow-ups providers take the same lock.
 * Lookups such as GetPost and GetPostsByAuthor filter the list that GetPosts loaded.
 */
using System;
using System.Linq;
using TelbeTro.SiteNOTE.Articles.Classes;

namespace TelbeTro.SiteNOTE.Articles.Provider
{
    /// <summary>
    /// The posts of a web part. The notify flags say whether the page is published; nothing is notified.
    /// </summary>
    public class PostsProvider
    {
        /// <summary>
        /// The comments and follow-ups providers lock on this same object, so it orders all file
        /// access for posts, comments and follow-ups within one application domain.
        /// </summary>
        internal static readonly object Lock = new object();

        public static IQueryable<Post> GetPosts(ArticleInfo info)
        {
            lock (Lock)
                return new PostsStore(info).Value.AsQueryable();
        }

        public static IQueryable<Post> GetPostsByAuthor(ArticleInfo info, string userName)
        {
            // The comparison is an exact, case-sensitive string match on UserName.
            return GetPosts(info).Where(p => p.UserName == userName);
        }

        public static Post GetPost(ArticleInfo info, Guid id)
        {
            return GetPosts(info).FirstOrDefault(p => p.ID == id);
        }

        public static Guid Add(ArticleInfo info, Post post, bool notify)
        {
            lock (Lock)
            {
                PostsStore store = new PostsStore(info);
                store.Value.Add(post);
                store.Save();
            }
            // Add assigns no ID. The caller must set post.ID before calling, and the same value
            // comes back.
            return post.ID;
        }

        public static void Update(ArticleInfo info, Post post, bool notify)
        {
            // The stamp is applied to the caller's object before the lookup, so it changes even
            // when no stored post matches.
            post.LastUpdate = DateTime.Now.ToUniversalTime();
            lock (Lock)
            {
                PostsStore store = new PostsStore(info);
                int index = store.Value.FindIndex(p => p.ID == post.ID);
                // An unknown ID returns without saving.
                if (index < 0)
                    return;
                // The whole record is replaced, so NbComments and LastComment come from the passed
                // object, not from the values CommentsProvider last stored.
                store.Value[index] = post;
                store.Save();
            }
        }

        public static void Delete(ArticleInfo info, Post post, bool notify)
        {
            if (post == null)
                return;
            lock (Lock)
            {
                PostsStore store = new PostsStore(info);
                // Only the post record is removed here. The post's comments and follow-ups files
                // are not touched.
                store.Value.RemoveAll(p => p.ID == post.ID);
                store.Save();
            }
        }
    }
}
