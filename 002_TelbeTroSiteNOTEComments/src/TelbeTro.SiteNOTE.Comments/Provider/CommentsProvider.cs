/*
 * Keeps the comments of every subject in one XML file. Each call reloads the whole file under a
 * static lock. GetComments selects one subject's comment elements by XPath, turns them into
 * Comment objects and sorts them by creation date. Delete removes one matching element and
 * rewrites the file, but only when it found one.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Xml;
using TelbeTro.SiteNOTE.Comments.Classes;

namespace TelbeTro.SiteNOTE.Comments.Provider
{
    /// <summary>
    /// The comments of each subject, kept in the XML data file named by the appSettings key "commentsFile"
    /// (relative to the application): &lt;comments&gt;&lt;comment id subject userName userEmail creationDate&gt;content&lt;/comment&gt;&lt;/comments&gt;
    /// </summary>
    public class CommentsProvider
    {
        /// <summary>
        /// The lock is static to this class, so it orders file access only within one application
        /// domain. It is separate from the Articles provider's lock.
        /// </summary>
        private static readonly object store = new object();

        private static string DataFile
        {
            // If the "commentsFile" key is missing, AppSettings returns null and Path.Combine
            // throws ArgumentNullException. An absolute path in the key is used as it is.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["commentsFile"]); }
        }

        private static XmlDocument Load()
        {
            XmlDocument doc = new XmlDocument();
            // When the file is missing, an empty comments root is used, so reads return nothing
            // and deletes find nothing. The file is created only by a save.
            if (File.Exists(DataFile))
                doc.Load(DataFile);
            else
                doc.AppendChild(doc.CreateElement("comments"));
            return doc;
        }

        private static Comment Read(XmlElement node)
        {
            // A malformed id or subject throws FormatException, and a creationDate without a zone
            // is read as UTC. Either failure aborts the whole GetComments call.
            return new Comment
            {
                ID = new Guid(node.GetAttribute("id")),
                SubjectID = new Guid(node.GetAttribute("subject")),
                UserName = node.GetAttribute("userName"),
                UserEmail = node.GetAttribute("userEmail"),
                CreationDate = DateTime.Parse(node.GetAttribute("creationDate"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal),
                Content = node.InnerText
            };
        }

        /// <summary>The comments of a subject, oldest first.</summary>
        public static List<Comment> GetComments(Guid subjectId)
        {
            List<Comment> comments = new List<Comment>();
            lock (store)
                foreach (XmlElement node in Load().SelectNodes("comments/comment[@subject='" + subjectId + "']"))
                    comments.Add(Read(node));
            // The oldest comment comes first. List.Sort is not stable, so comments with equal
            // dates may come back in any order.
            comments.Sort((a, b) => a.CreationDate.CompareTo(b.CreationDate));
            return comments;
        }

        public static Comment GetComment(Guid subjectId, Guid id)
        {
            // This returns null when no comment of that subject has the ID.
            return GetComments(subjectId).Find(c => c.ID == id);
        }

        public static void Delete(Guid subjectId, Comment comment)
        {
            if (comment == null)
                return;
            lock (store)
            {
                XmlDocument doc = Load();
                // Both subject and id must match. If the file holds duplicates, only the first
                // matching element is removed.
                XmlNode node = doc.SelectSingleNode("comments/comment[@subject='" + subjectId + "' and @id='" + comment.ID + "']");
                if (node != null)
                {
                    node.ParentNode.RemoveChild(node);
                    // The file is rewritten only when an element was removed.
                    doc.Save(DataFile);
                }
            }
        }
    }
}
