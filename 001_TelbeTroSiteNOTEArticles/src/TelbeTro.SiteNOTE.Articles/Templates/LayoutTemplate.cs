/*
 * Abstract ASP.NET Web Forms template base: subclasses fill a container with controls and can read
 * an article context fixed at construction.
 */
using System.Web.UI;

namespace TelbeTro.SiteNOTE.Articles.Templates
{
    public abstract class LayoutTemplate : ITemplate
    {
        public abstract void InstantiateIn(Control container);

        /// <summary>
        /// Readonly, so the context given to the constructor cannot be swapped afterwards.
        /// </summary>
        readonly Classes.ArticleContext context;

        public LayoutTemplate(Classes.ArticleContext context)
        {
            this.context = context;
        }

        public Classes.ArticleContext Context { get { return context; } }
    }
}
