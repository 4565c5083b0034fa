/*
 * Renders one post of a list as HTML controls inside the element that the PostSummary base
 * supplies, and deletes posts on request. CreateControls sets an alternating row class and adds a
 * delete link when the user has the post delete permission. It then either passes the post to
 * GenerateControl with the configured summary template, or builds a fixed header, content and
 * footer layout. Clicking the delete link runs DeleteClick, which removes the post whose ID the
 * link carries and then calls Refresh.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using TelbeTro.SiteNote.Components;
using TelbeTro.SiteNote.Hierarchy;
using TelbeTro.SiteNOTE.Articles.Classes;

using TelbeTro.SiteNOTE.Articles.Security;

namespace TelbeTro.SiteNOTE.Articles.Templates
{ 

    public class BlogPostSummary : PostSummary
    {
        /// <summary>
        /// Counts the posts this instance has rendered. It is never reset here, so the parity
        /// carries on across every CreateControls call on the same object.
        /// </summary>
        int counter;
        /// <summary>
        /// Create the post summary controls
        /// </summary>
        /// <param name="control">The parent control</param>
        /// <param name="post">The post to be displayed</param>
        protected override void CreateControls(HtmlGenericControl control, Post post)
        {
            // Only Descending maps to "desc"; any other direction gives "asc".
            string sortDir = "asc";
            if (ArticleContext.SortDirection.Equals(SortDirection.Descending)) { sortDir = "desc"; }
            
            
            // Title, user name and email are HTML-encoded, but Content goes into InnerHtml as
            // stored, so its markup renders.
            string postTitle = HttpUtility.HtmlEncode(post.Title);
            string postContent = post.Content;
            string postCreationDate = post.LocalCreationDate.ToString(ArticleContext.ArticleInfo.DateFormat);

            // A last update equal to DateTime.MinValue counts as none and yields an empty string,
            // which later leaves the last-update span empty.
            string postLastUpdate = (post.LocalLastUpdate != DateTime.MinValue) ? post.LocalLastUpdate.ToString(ArticleContext.ArticleInfo.DateFormat) : "";

            string postUserName = HttpUtility.HtmlEncode(post.UserName);
            string postUserEmail = HttpUtility.HtmlEncode(post.UserEmail);
            string postNbComments = post.NbComments.ToString();
            // Client script call that carries the post and the list state. For example, post ID p,
            // sort "Title" descending, 10 rows and page 2 give
            // ChangeAnchor('Post=p;sort=Title$desc;rows=10;index=2').
            string strPostAnchor = "ChangeAnchor('Post="+post.ID + 
                ";sort="+ ArticleContext.SortExpression +"$"+sortDir+
                ";rows="+ ArticleContext.PagerSize +";index=" + ArticleContext.PagerIndex + "')";

            // The first call makes counter 1, which is odd, so PostsListOdd; the second gives
            // PostsListEven, and so on alternately.
            counter++;
            if ((counter % 2) == 0) 
                control.Attributes.Add("class", "PostsListEven");
            else
                control.Attributes.Add("class", "PostsListOdd");

           
            
            // Built before the template check because both layouts use it: the template path
            // passes it to GenerateControl, and the fixed path puts it in the header.
            HtmlGenericControl divPostHeaderAction = new HtmlGenericControl("span");            
            divPostHeaderAction.Attributes.Add("class", "PostHeaderAction");

           // Without the PostsDelete permission the action span stays empty.
           if (Security.SecurityProvider.HasPermission((int)SecurityAction.PostsDelete))
            {
                // ------------------------------ \\
                // Display and manage Delete Link \\
                // ------------------------------ \\
                LinkButton linkDeletePost = new LinkButton();
                linkDeletePost.CssClass = "DeletePostButton";
                linkDeletePost.Text = ArticleContext.ArticleInfo.DeletePostButtonText;
                linkDeletePost.ToolTip = ArticleContext.ArticleInfo.DeletePostButtonTooltip;
                linkDeletePost.ID = "Delete";
                // The browser confirm runs first, and returning false on cancel stops the
                // postback, so DeleteClick runs only after the user agrees.
                linkDeletePost.OnClientClick = "if (!confirm('" + ArticleContext.ArticleInfo.DeletePostButtonAlert + "')) return false;";
                linkDeletePost.Click += new EventHandler(DeleteClick);
                // The post ID travels in CommandArgument and is read back in DeleteClick.
                linkDeletePost.CommandArgument = post.ID.ToString();
                divPostHeaderAction.Controls.Add(linkDeletePost);
            }

            // A non-empty template replaces the whole fixed layout, and the return skips
            // everything below.
            if (!string.IsNullOrEmpty(ArticleContext.ArticleInfo.PostSummaryTemplate))
            {
                // ------------------------- \\
                // Apply Post Summary format \\
                // ------------------------- \\
                control.Controls.Add(GenerateControl(post, divPostHeaderAction, ArticleContext.ArticleInfo.PostSummaryTemplate));
                return;
            }

            //Post Details
            HtmlGenericControl divPostHeader = new HtmlGenericControl("div");
            HtmlGenericControl divPostContent = new HtmlGenericControl("div");
            HtmlGenericControl divPostFooter = new HtmlGenericControl("div");

            
            divPostHeader.Attributes.Add("class", "PostHeader");
            divPostContent.Attributes.Add("class", "PostContent");
            divPostFooter.Attributes.Add("class", "PostFooter");

            HtmlGenericControl divPostHeaderDate = new HtmlGenericControl("span");
            HtmlGenericControl divPostHeaderTitle = new HtmlGenericControl("span");
            HtmlGenericControl divPostHeaderAddComment = new HtmlGenericControl("span");
            HtmlGenericControl divPostHeaderAuthor = new HtmlGenericControl("span");
            HtmlGenericControl divPostHeaderNbComments = new HtmlGenericControl("span");
            HtmlGenericControl divPostHeaderLastUpdate = new HtmlGenericControl("span");
            HtmlGenericControl divPostHeaderSeparator = new HtmlGenericControl("span");
            
            divPostHeaderDate.Attributes.Add("class","PostHeaderDate");
            divPostHeaderTitle.Attributes.Add("class","PostHeaderTitle");            
            divPostHeaderAuthor.Attributes.Add("class","PostHeaderAuthor");
            divPostHeaderNbComments.Attributes.Add("class", "PostHeaderNbComments");
            divPostHeaderLastUpdate.Attributes.Add("class", "PostHeaderLastUpdate");
            divPostHeaderSeparator.Attributes.Add("class", "PostHeaderSeparator");



            // When an add-comment text is configured, a clickable AddComment span goes first in
            // the footer; otherwise the comment count span gets the same click script.
            if (!string.IsNullOrEmpty(ArticleContext.ArticleInfo.AddCommentButtonText))
            {
            divPostHeaderAddComment.Attributes.Add("class", "AddComment");
            divPostHeaderAddComment.Attributes["onclick"] = strPostAnchor;
            divPostHeaderAddComment.InnerHtml = ArticleContext.ArticleInfo.AddCommentButtonText;
            divPostFooter.Controls.Add(divPostHeaderAddComment);
            }
            else
            {
            divPostHeaderNbComments.Attributes["onclick"] = strPostAnchor;
            }


            divPostHeader.Controls.Add(divPostHeaderDate);
            divPostHeader.Controls.Add(divPostHeaderTitle);
            divPostHeader.Controls.Add(divPostHeaderAction);

            
           
            // InnerText encodes the result, so the configured text renders literally, with
            // %creationDate% replaced by the formatted date.
            divPostHeaderDate.InnerText = ArticleContext.ArticleInfo.PostSummaryCreationDateText.Replace("%creationDate%", postCreationDate);
            divPostHeaderTitle.InnerHtml = postTitle;
            divPostContent.InnerHtml = postContent;

            // With an email the author becomes a mailto link; without one it is a plain
            // userNameLabel span.
            if (postUserEmail != null && postUserEmail!="")
                divPostHeaderAuthor.InnerHtml = "<a href='mailto:" + postUserEmail + "'>" + postUserName + "</a>";
            else
                divPostHeaderAuthor.InnerHtml = "<span class='userNameLabel'>" + postUserName + "</span>";

            divPostHeaderNbComments.InnerHtml = ArticleContext.ArticleInfo.PostSummaryNbCommentsText.Replace("%nbComments%", postNbComments);
           
            
            // Without a last update the span is still added to the footer, just empty.
            if (postLastUpdate != "")
            {
            divPostHeaderLastUpdate.InnerHtml = ArticleContext.ArticleInfo.PostSummaryLastUpdateText.Replace("%lastUpdate%", postLastUpdate);
            }

            divPostHeaderSeparator.InnerHtml = "<hr>";

           

            // Footer order is the add-comment span (if added above), author, comment count, last
            // update, then separator.
            divPostFooter.Controls.Add(divPostHeaderAuthor);
            divPostFooter.Controls.Add(divPostHeaderNbComments);
            divPostFooter.Controls.Add(divPostHeaderLastUpdate);
            divPostFooter.Controls.Add(divPostHeaderSeparator);
            

            control.Controls.Add(divPostHeader);
            control.Controls.Add(divPostContent);
            control.Controls.Add(divPostFooter);
        }

        /// <summary>
        /// Handles the delete link's postback. It checks whether the hierarchy provider has a page
        /// at the current virtual path with ".off.aspx" turned into ".aspx", e.g. "/blog.off.aspx"
        /// to "/blog.aspx", and passes that yes/no with the post ID to DeletePost. It then calls
        /// Refresh to rebuild the list. A page that is not a SiteNotePage gives false.
        /// </summary>
        private void DeleteClick(object sender, EventArgs e)
        {
            LinkButton linkBtnDelete = ((LinkButton)sender);

            SiteNotePage sPage = linkBtnDelete.Page as SiteNotePage;
            SiteNotePage oSp = sPage == null ? null : Settings._settings.HierarchyProvider.GetPageWithPath(sPage.SiteNotePageInfo.VirtualPath.Replace(".off.aspx", ".aspx"));
            DeletePost(linkBtnDelete.CommandArgument, (oSp != null));
            this.Refresh();
        }
    }
}
