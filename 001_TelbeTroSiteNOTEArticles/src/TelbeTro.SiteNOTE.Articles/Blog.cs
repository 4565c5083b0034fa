/*
 * Web part that shows posts as a blog. It tags itself with the "blog" CSS class and plugs
 * blog-specific pieces into the base posts web part: a BlogPostSummary for each list item, a
 * BlogLayout built from the ArticleContext, and an ArticleInfo that carries the add-comment link
 * text. Two personalizable text properties fall back to defaults when they are unset or empty.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls.Expressions;
using TelbeTro.SiteNOTE.Articles.Classes;
using TelbeTro.SiteNOTE.Articles.Controls;
using TelbeTro.SiteNOTE.Articles.Provider;

using TelbeTro.SiteNote.Components;
using TelbeTro.SiteNOTE.Articles.Templates;

namespace TelbeTro.SiteNOTE.Articles
{
    public class Blog : BasePostsWebPart
    {
        public Blog()
        {
            this.CssClass = "blog";
        }

        protected override PostSummary CreateListItemTemplate()
        {
            return new BlogPostSummary();
        }

        protected override LayoutTemplate CreateLayout(ArticleContext context)
        {
            return new BlogLayout(context) ;
        }

        private string pagerAvailableSizesLabel;
        [WebDisplayName("Pager text")]
        [WebBrowsable]
        [Personalizable]
        public override string PagerText
        {
            get
            {
                // An empty or null value, including a personalized one, is replaced by "posts per
                // page". That default is written back into the field, so an empty string can never
                // be kept as the pager text.
                if (string.IsNullOrEmpty(pagerAvailableSizesLabel))
                {
                    pagerAvailableSizesLabel = "posts per page";
                }
                return pagerAvailableSizesLabel;
            }
            set
            {
                pagerAvailableSizesLabel = value;
            }
        }


        private string addCommentLinkText;
        [Personalizable]
        [WebDisplayName("Add comment link text")]
        [WebBrowsable]
        [DefaultValue("Add")]
        public string AddCommentLinkText
        {
            get
            {
                // Unlike PagerText, the default is returned without being stored, so the field
                // stays empty until a non-empty value is set.
                if (String.IsNullOrEmpty(addCommentLinkText))
                {
                    return "Add";
                }
                return addCommentLinkText;
            }
            set
            {
                addCommentLinkText = value;
            }
        }

        protected override ArticleInfo CreateArticleInfo()
        {
            // CommentControl.BindCreate takes its add-button text from AddCommentButtonText, so
            // the button reads "Add" when nothing is configured.
            return new ArticleInfo(this) { AddCommentButtonText = this.AddCommentLinkText };
        }
    }
}
