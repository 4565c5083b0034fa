/*
 * A ListView item template that draws one post. InstantiateIn only adds an empty li and hooks its
 * DataBinding. The content is built at bind time from the item's Post: first CreateControls, which
 * subclasses may override, then a button holding the author's user name. A click on that button
 * raises ViewPostsClicked. GenerateControl, DeletePost and Refresh are helpers for subclasses:
 * they fill a summary template with post values, delete a post through PostsListAuthor, and raise
 * ListUpdated. ArticleContext must be set before binding, because its ArticleInfo supplies every
 * text and date format used here.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TelbeTro.SiteNOTE.Articles.Classes;
using TelbeTro.SiteNOTE.Articles.Provider;

namespace TelbeTro.SiteNOTE.Articles.Templates
{
    /// <summary>
    /// The template of one post in the posts list: draws the post it is bound to,
    /// followed by a button that lists the posts of its author.
    /// </summary>
    public class PostSummary : ITemplate
    {
        /// <summary>
        /// This must be set before data binding, or every text lookup throws
        /// NullReferenceException.
        /// </summary>
        public ArticleContext ArticleContext { get; set; }

        /// <summary>
        /// This is raised by Refresh.
        /// </summary>
        public event EventHandler ListUpdated;
        /// <summary>
        /// This is raised with the clicked post's author user name.
        /// </summary>
        public event EventHandler<ViewPostsClickedEventArgs> ViewPostsClicked;

        public void InstantiateIn(Control container)
        {
            // Content is added during DataBinding because the Post data item is only available
            // then.
            HtmlGenericControl li = new HtmlGenericControl("li");
            li.DataBinding += new EventHandler(li_DataBinding);
            container.Controls.Add(li);
        }

        private void li_DataBinding(object sender, EventArgs e)
        {
            HtmlGenericControl li = (HtmlGenericControl)sender;
            // A naming container that is not a ListViewDataItem throws InvalidCastException. A
            // data item that is not a Post leaves the li empty, with no button.
            Post post = ((ListViewDataItem)li.NamingContainer).DataItem as Post;
            if (post == null)
                return;
            CreateControls(li, post);

            LinkButton listPostsButton = new LinkButton();
            listPostsButton.CssClass = "ListPostsButton";
            // The fixed ID is unique only because each list item is its own naming container.
            listPostsButton.ID = "ListPosts";
            listPostsButton.Text = ArticleContext.ArticleInfo.ListPostsButtonText;
            listPostsButton.ToolTip = ArticleContext.ArticleInfo.ListPostsButtonTitle;
            // The user name travels in CommandArgument and is read back in ListPosts_Click.
            listPostsButton.CommandArgument = post.UserName;
            listPostsButton.Click += new EventHandler(ListPosts_Click);
            li.Controls.Add(listPostsButton);
        }

        private void ListPosts_Click(object sender, EventArgs e)
        {
            // With no subscriber, the click does nothing.
            if (ViewPostsClicked != null)
                ViewPostsClicked(this, new ViewPostsClickedEventArgs(((LinkButton)sender).CommandArgument));
        }

        /// <summary>
        /// Draws a post: title, creation date, author and content.
        /// </summary>
        protected virtual void CreateControls(HtmlGenericControl control, Post post)
        {
            HtmlGenericControl title = new HtmlGenericControl("div");
            title.Attributes.Add("class", "PostHeaderTitle");
            // InnerText HTML-encodes the title. The content below uses InnerHtml and is written as
            // HTML unchanged.
            title.InnerText = post.Title;
            HtmlGenericControl date = new HtmlGenericControl("div");
            date.Attributes.Add("class", "PostHeaderDate");
            // The post's LocalCreationDate is formatted with the part's DateFormat.
            date.InnerText = ArticleContext.ArticleInfo.PostSummaryCreationDateText.Replace("%creationDate%", post.LocalCreationDate.ToString(ArticleContext.ArticleInfo.DateFormat));
            HtmlGenericControl author = new HtmlGenericControl("div");
            author.Attributes.Add("class", "PostHeaderAuthor");
            author.InnerText = post.UserName;
            HtmlGenericControl content = new HtmlGenericControl("div");
            content.Attributes.Add("class", "PostContent");
            content.InnerHtml = post.Content;
            control.Controls.Add(title);
            control.Controls.Add(date);
            control.Controls.Add(author);
            control.Controls.Add(content);
        }

        /// <summary>
        /// Draws a post through a summary template (%title%, %content%, %creationDate%, %userName%,
        /// %userEmail%, %nbComments%, %lastUpdate%, %detailJSLink%), followed by its actions.
        /// </summary>
        protected HtmlGenericControl GenerateControl(Post post, HtmlGenericControl actions, string template)
        {
            // Any value other than Descending gives "asc".
            string sortDirection = ArticleContext.SortDirection.Equals(SortDirection.Descending) ? "desc" : "asc";
            // DateTime.MinValue marks a post never updated, so %lastUpdate% becomes an empty
            // string.
            string lastUpdate = post.LocalLastUpdate != DateTime.MinValue
                ? post.LocalLastUpdate.ToString(ArticleContext.ArticleInfo.DateFormat)
                : "";
            // For example, sort expression "Title" descending, 10 rows, page index 2 gives
            // ChangeAnchor('Post=<id>;sort=Title$desc;rows=10;index=2').
            string detailLink = "ChangeAnchor('Post=" + post.ID + ";sort=" + ArticleContext.SortExpression + "$" + sortDirection
                + ";rows=" + ArticleContext.PagerSize + ";index=" + ArticleContext.PagerIndex + "')";

            // Title, user name and e-mail are HTML-encoded, while content and the link go in raw.
            // The replacements run in order, so a token inside earlier inserted text, such as
            // "%userName%" written in the content, is replaced by a later step.
            string summary = template.Replace("%title%", HttpUtility.HtmlEncode(post.Title))
                .Replace("%content%", post.Content)
                .Replace("%creationDate%", post.LocalCreationDate.ToString(ArticleContext.ArticleInfo.DateFormat))
                .Replace("%userName%", HttpUtility.HtmlEncode(post.UserName))
                .Replace("%userEmail%", HttpUtility.HtmlEncode(post.UserEmail))
                .Replace("%nbComments%", post.NbComments.ToString())
                .Replace("%lastUpdate%", lastUpdate)
                .Replace("%detailJSLink%", detailLink);

            // The result is div.PostHeader containing div.PostSummary, followed by the actions
            // control passed in.
            HtmlGenericControl summaryHeader = new HtmlGenericControl("div");
            summaryHeader.Attributes.Add("class", "PostHeader");
            HtmlGenericControl summaryDiv = new HtmlGenericControl("div");
            summaryDiv.Attributes.Add("class", "PostSummary");
            summaryDiv.InnerHtml = summary;
            summaryHeader.Controls.Add(summaryDiv);
            summaryHeader.Controls.Add(actions);
            return summaryHeader;
        }

        /// <summary>
        /// Deletes a post with its comments and attachments, as the author view does.
        /// </summary>
        protected void DeletePost(string ID, bool notify)
        {
            // The deletion is delegated to an author-view item that is given this template's
            // context.
            PostsListAuthor author = new PostsListAuthor(ListItemType.Item);
            author.articleContext = ArticleContext;
            author.DeletePost(ID, notify);
        }

        protected void Refresh()
        {
            // With no subscriber, nothing happens.
            if (ListUpdated != null)
                ListUpdated(this, new EventArgs());
        }
    }
}
