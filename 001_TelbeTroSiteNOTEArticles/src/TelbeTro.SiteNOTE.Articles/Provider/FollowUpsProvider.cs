/*
 * Reads and changes the follow-ups of one post, each stored in its own file. The provider holds
 * PostsProvider.Lock so that its file loads and saves do not overlap with posts or comments.
 * Unlike comments, adding or deleting a follow-up leaves the post record untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelbeTro.SiteNOTE.Articles.Classes;

namespace TelbeTro.SiteNOTE.Articles.Provider
{
    /// <summary>
    /// The follow-ups a post's author adds to it.
    /// </summary>
    public class FollowUpsProvider
    {
        public static IEnumerable<FollowUp> GetFollowUps(ArticleInfo info, Guid postId)
        {
            lock (PostsProvider.Lock)
                return new FollowUpsStore(info, postId).Value;
        }

        public static FollowUp GetFollowUp(ArticleInfo info, Guid postId, Guid id)
        {
            // This returns null when no follow-up matches the ID.
            return GetFollowUps(info, postId).FirstOrDefault(f => f.ID == id);
        }

        public static void Add(ArticleInfo info, Guid postId, FollowUp followUp)
        {
            lock (PostsProvider.Lock)
            {
                FollowUpsStore store = new FollowUpsStore(info, postId);
                store.Value.Add(followUp);
                store.Save();
            }
        }

        public static void Delete(ArticleInfo info, Guid postId, FollowUp followUp)
        {
            // A null follow-up returns before the lock is taken and writes no file.
            if (followUp == null)
                return;
            lock (PostsProvider.Lock)
            {
                FollowUpsStore store = new FollowUpsStore(info, postId);
                // Every entry with that ID is removed. If none matches, the unchanged list is
                // still saved.
                store.Value.RemoveAll(f => f.ID == followUp.ID);
                store.Save();
            }
        }
    }
}
