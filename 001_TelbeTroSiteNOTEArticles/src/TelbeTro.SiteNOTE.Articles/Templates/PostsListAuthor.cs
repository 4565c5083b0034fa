/*
 * Renders each post of an author-facing list as a div whose markup is built when its list item is
 * data-bound, and wires stick, unstick and delete buttons to provider calls. InstantiateIn only
 * adds an empty div. div_DataBinding then reads the Post from the enclosing ListViewDataItem and
 * fills the div, either from the article's summary template or from a fixed header and footer
 * layout. The public articleContext must be set before binding, because every rendered value and
 * every action reads it. Button clicks go to the *Post methods, which change files or the
 * PostsProvider store and then raise ListUpdated.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TelbeTro.SiteNOTE.Articles.Classes;
using TelbeTro.SiteNOTE.Articles.Provider;
using TelbeTro.SiteNOTE.Articles.Security;
using TelbeTro.SiteNote.Hierarchy;

namespace TelbeTro.SiteNOTE.Articles.Templates
{
    public class PostsListAuthor : ITemplate
    {
        /// <summary>
        /// Shared by rendering and by all actions; it is not assigned here, so if it is left null,
        /// data binding throws a NullReferenceException at the sort-direction check.
        /// </summary>
        public ArticleContext articleContext;
        private ListItemType templateType;
        /// <summary>
        /// Counts the items bound through this template instance and keeps counting across items,
        /// so the row classes alternate down the list.
        /// </summary>
        private int counter;

        /// <summary>
        /// Raised by Refresh after each button action, so that a subscriber can reload the list.
        /// </summary>
        public event EventHandler ListUpdated;

        public PostsListAuthor(ListItemType type)
        {
            templateType = type;
        }

        /// <summary>
        /// The div is added empty because the post is only known when the item is data-bound;
        /// div_DataBinding fills it in.
        /// </summary>
        public void InstantiateIn(Control container)
        {
            HtmlGenericControl div = new HtmlGenericControl();
            div.DataBinding += new EventHandler(div_DataBinding);
            container.Controls.Add(div);
        }

        /// <summary>
        /// The sender is the div from InstantiateIn, and its naming container is the ListView item
        /// holding the bound data; an item whose data is not a Post renders as an empty div.
        /// </summary>
        private void div_DataBinding(object sender, EventArgs e)
        {
            HtmlGenericControl div = (HtmlGenericControl)sender;
            ListViewDataItem dataItem = (ListViewDataItem)div.NamingContainer;
            Post post = dataItem.DataItem as Post;
            if (post == null)
                return;

            // Maps the context's SortDirection to the "asc" or "desc" token carried in detailLink.
            string sortDirection = "asc";
            if (articleContext.SortDirection.Equals(SortDirection.Descending))
                sortDirection = "desc";

            string title = HttpUtility.HtmlEncode(post.Title);
            string content = post.Content;
            string creationDate = post.LocalCreationDate.ToString(articleContext.ArticleInfo.DateFormat);
            // A LocalLastUpdate of DateTime.MinValue is treated as no update and gives an empty
            // string.
            string lastUpdate = post.LocalLastUpdate != DateTime.MinValue
                ? post.LocalLastUpdate.ToString(articleContext.ArticleInfo.DateFormat)
                : "";
            string userName = HttpUtility.HtmlEncode(post.UserName);
            string userEmail = HttpUtility.HtmlEncode(post.UserEmail);
            string nbComments = post.NbComments.ToString();
            // For example, sort expression "Title", descending, page size 10 and index 2 give
            // ChangeAnchor('Post=<id>;sort=Title$desc;rows=10;index=2'), which is used as the
            // title's onclick or for the %detailJSLink% placeholder.
            string detailLink = "ChangeAnchor('Post=" + post.ID + ";sort=" + articleContext.SortExpression + "$" + sortDirection
                + ";rows=" + articleContext.PagerSize + ";index=" + articleContext.PagerIndex + "')";

            // The first bound item makes counter 1 and gets PostsListOdd, the second gets
            // PostsListEven, and so on.
            counter++;
            if (counter % 2 == 0)
                div.Attributes.Add("class", "PostsListEven");
            else
                div.Attributes.Add("class", "PostsListOdd");

            HtmlGenericControl actions = new HtmlGenericControl("span");
            actions.Attributes.Add("class", "PostHeaderAction");

            // without the stick permission the post is drawn without its stick buttons
            if (SecurityProvider.HasPermission(268435456UL))
            {
                // Each button carries the post ID in CommandArgument for its click handler; the
                // fixed IDs stay distinct per item because each ListView item is its own naming
                // container.
                LinkButton stickButton = new LinkButton();
                stickButton.CssClass = "StickPostButton";
                stickButton.Text = articleContext.ArticleInfo.StickButtonText;
                stickButton.ToolTip = articleContext.ArticleInfo.StickButtonTitle;
                stickButton.ID = "Stick";
                stickButton.Click += new EventHandler(Stick_Click);
                stickButton.CommandArgument = post.ID.ToString();

                LinkButton unStickButton = new LinkButton();
                unStickButton.CssClass = "UnStickPostButton";
                unStickButton.Text = articleContext.ArticleInfo.UnStickButtonText;
                unStickButton.ToolTip = articleContext.ArticleInfo.UnStickButtonTooltip;
                unStickButton.ID = "UnStick";
                unStickButton.Click += new EventHandler(UnStick_Click);
                unStickButton.CommandArgument = post.ID.ToString();

                LinkButton moveUpButton = new LinkButton();
                moveUpButton.CssClass = "MoveUpPostButton";
                moveUpButton.Text = "Move Up";
                moveUpButton.ID = "MoveUp";
                moveUpButton.Click += new EventHandler(MoveUp_Click);
                moveUpButton.CommandArgument = post.ID.ToString();

                // A post with any StickOrder value counts as stuck, so exactly one of the two
                // buttons is shown.
                if (!post.StickOrder.HasValue)
                    actions.Controls.Add(stickButton);
                else
                    actions.Controls.Add(unStickButton);
            }

            // The delete button appears only with the PostsDelete permission; its client script
            // returns false when the browser confirmation is declined, which stops the postback.
            if (SecurityProvider.HasPermission((int)SecurityAction.PostsDelete))
            {
                LinkButton deleteButton = new LinkButton();
                deleteButton.CssClass = "DeletePostButton";
                deleteButton.Text = articleContext.ArticleInfo.DeletePostButtonText;
                deleteButton.ToolTip = articleContext.ArticleInfo.DeletePostButtonTooltip;
                deleteButton.ID = "Delete";
                deleteButton.OnClientClick = "if (!confirm('" + articleContext.ArticleInfo.DeletePostButtonAlert + "')) return false;";
                deleteButton.Click += new EventHandler(Delete_Click);
                deleteButton.CommandArgument = post.ID.ToString();
                actions.Controls.Add(deleteButton);
            }

            // A non-empty summary template replaces the whole default layout. Its placeholders get
            // the values above, with title, user name and email already HTML-encoded, and the
            // result together with the action buttons forms the item, after which the method
            // returns.
            if (articleContext.ArticleInfo.PostSummaryTemplate != "")
            {
                string summary = articleContext.ArticleInfo.PostSummaryTemplate;
                summary = summary.Replace("%title%", title)
                    .Replace("%content%", content)
                    .Replace("%creationDate%", creationDate)
                    .Replace("%userName%", userName)
                    .Replace("%userEmail%", userEmail)
                    .Replace("%nbComments%", nbComments)
                    .Replace("%lastUpdate%", lastUpdate)
                    .Replace("%detailJSLink%", detailLink);

                HtmlGenericControl summaryHeader = new HtmlGenericControl("div");
                summaryHeader.Attributes.Add("class", "PostHeader");
                HtmlGenericControl summaryDiv = new HtmlGenericControl("div");
                summaryDiv.Attributes.Add("class", "PostSummary");
                summaryDiv.InnerHtml = summary;
                summaryHeader.Controls.Add(summaryDiv);
                summaryHeader.Controls.Add(actions);
                div.Controls.Add(summaryHeader);
                return;
            }

            // The default layout has a header with date, title and actions, and a footer with
            // author, comment count, last update and a horizontal rule.
            HtmlGenericControl header = new HtmlGenericControl("div");
            HtmlGenericControl contentDiv = new HtmlGenericControl("div");
            HtmlGenericControl footer = new HtmlGenericControl("div");
            header.Attributes.Add("class", "PostHeader");
            contentDiv.Attributes.Add("class", "PostContent");
            footer.Attributes.Add("class", "PostFooter");

            HtmlGenericControl dateSpan = new HtmlGenericControl("span");
            HtmlGenericControl titleSpan = new HtmlGenericControl("span");
            HtmlGenericControl authorSpan = new HtmlGenericControl("span");
            HtmlGenericControl nbCommentsSpan = new HtmlGenericControl("span");
            HtmlGenericControl lastUpdateSpan = new HtmlGenericControl("span");
            HtmlGenericControl separatorSpan = new HtmlGenericControl("span");
            dateSpan.Attributes.Add("class", "PostHeaderDate");
            titleSpan.Attributes.Add("class", "PostHeaderTitle");
            authorSpan.Attributes.Add("class", "PostHeaderAuthor");
            nbCommentsSpan.Attributes.Add("class", "PostHeaderNbComments");
            lastUpdateSpan.Attributes.Add("class", "PostHeaderLastUpdate");
            separatorSpan.Attributes.Add("class", "PostHeaderSeparator");
            titleSpan.Attributes["onclick"] = detailLink;

            header.Controls.Add(dateSpan);
            header.Controls.Add(titleSpan);
            header.Controls.Add(actions);

            // The creation-date text is set through InnerText and is therefore encoded, while the
            // other texts are set through InnerHtml after their placeholder is substituted.
            dateSpan.InnerText = articleContext.ArticleInfo.PostSummaryCreationDateText.Replace("%creationDate%", creationDate);
            titleSpan.InnerHtml = title;
            authorSpan.InnerHtml = "<a href='mailto:" + userEmail + "'>" + userName + "</a>";
            nbCommentsSpan.InnerHtml = articleContext.ArticleInfo.PostSummaryNbCommentsText.Replace("%nbComments%", nbComments);
            // Without an update the span is still added to the footer, but stays empty.
            if (lastUpdate != "")
                lastUpdateSpan.InnerHtml = articleContext.ArticleInfo.PostSummaryLastUpdateText.Replace("%lastUpdate%", lastUpdate);
            separatorSpan.InnerHtml = "<hr>";

            footer.Controls.Add(authorSpan);
            footer.Controls.Add(nbCommentsSpan);
            footer.Controls.Add(lastUpdateSpan);
            footer.Controls.Add(separatorSpan);

            div.Controls.Add(header);
            div.Controls.Add(footer);
        }

        /// <summary>
        /// notify is true only when the page is a SiteNotePage and the hierarchy has a page at its
        /// path with ".off.aspx" turned into ".aspx", e.g. "/news.off.aspx" looks up "/news.aspx";
        /// the flag is passed on to PostsProvider.Delete.
        /// </summary>
        private void Delete_Click(object sender, EventArgs e)
        {
            LinkButton button = (LinkButton)sender;
            SiteNotePage page = button.Page as SiteNotePage;
            SiteNotePage onlinePage = page == null ? null : TelbeTro.SiteNote.Components.Settings._settings.HierarchyProvider
                .GetPageWithPath(page.SiteNotePageInfo.VirtualPath.Replace(".off.aspx", ".aspx"));
            bool notify = onlinePage != null;
            DeletePost(button.CommandArgument, notify);
            Refresh();
        }

        private void Stick_Click(object sender, EventArgs e)
        {
            StickPost(((LinkButton)sender).CommandArgument);
            Refresh();
        }

        private void UnStick_Click(object sender, EventArgs e)
        {
            UnStickPost(((LinkButton)sender).CommandArgument);
            Refresh();
        }

        private void MoveUp_Click(object sender, EventArgs e)
        {
            MoveUpPost(((LinkButton)sender).CommandArgument);
            Refresh();
        }

        /// <summary>
        /// Removes the post's comment file, comment_&lt;article id&gt;_&lt;post id&gt;.xml in the
        /// article directory, then every file there matching &lt;post id&gt;_*.*, then the post
        /// itself through PostsProvider; new Guid throws a FormatException if ID is not a GUID.
        /// </summary>
        public void DeletePost(string ID, bool notify)
        {
            string commentFile = articleContext.ArticleInfo.AbsoluteDirectoryPath + Path.DirectorySeparatorChar + "comment_" + articleContext.ArticleInfo.Id + "_" + ID + ".xml";
            if (File.Exists(commentFile))
                File.Delete(commentFile);

            foreach (string file in Directory.GetFiles(articleContext.ArticleInfo.AbsoluteDirectoryPath, ID + "_*.*"))
                File.Delete(file);

            PostsProvider.Delete(articleContext.ArticleInfo, PostsProvider.GetPost(articleContext.ArticleInfo, new Guid(ID)), notify);
        }

        /// <summary>
        /// short.MaxValue is the value MoveUpPost treats as the top, so a newly stuck post cannot
        /// be moved up further.
        /// </summary>
        public void StickPost(string ID)
        {
            Post post = PostsProvider.GetPost(articleContext.ArticleInfo, new Guid(ID));
            post.StickOrder = short.MaxValue;
            PostsProvider.Update(articleContext.ArticleInfo, post, false);
        }

        /// <summary>
        /// Setting StickOrder to null makes the list show the stick button again for this post.
        /// </summary>
        public void UnStickPost(string ID)
        {
            Post post = PostsProvider.GetPost(articleContext.ArticleInfo, new Guid(ID));
            post.StickOrder = null;
            PostsProvider.Update(articleContext.ArticleInfo, post, false);
        }

        /// <summary>
        /// Adds one to the stick order, e.g. 5 becomes 6, unless it already equals short.MaxValue;
        /// a null order stays null because lifted addition on null gives null, and it is still
        /// saved.
        /// </summary>
        public void MoveUpPost(string ID)
        {
            Post post = PostsProvider.GetPost(articleContext.ArticleInfo, new Guid(ID));
            if (post.StickOrder != short.MaxValue)
            {
                post.StickOrder = post.StickOrder + 1;
                PostsProvider.Update(articleContext.ArticleInfo, post, false);
            }
        }

        /// <summary>
        /// With no subscriber the action still takes effect, but no event is raised.
        /// </summary>
        private void Refresh()
        {
            if (ListUpdated != null)
                ListUpdated(this, new EventArgs());
        }
    }
}
