using TelbeTro.SiteNOTE.Articles.Classes;

namespace TelbeTro.SiteNOTE.Articles.Templates
{
    /// <summary>
    /// The Blog's layout: the posts layout.
    /// </summary>
    public class BlogLayout : PostLayout
    {
        /// <summary>
        /// Adds nothing to PostLayout; blog posts lay out as posts do.
        /// </summary>
        public BlogLayout(ArticleContext context) : base(context)
        {
        }
    }
}
