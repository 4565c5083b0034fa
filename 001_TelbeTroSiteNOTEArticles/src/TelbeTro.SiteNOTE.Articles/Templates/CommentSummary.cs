/*
 * Item template for the comments ListView. InstantiateIn adds an empty li for each item and leaves
 * the content to that li's DataBinding event. There, li_DataBinding reads the bound Comment,
 * alternates row classes and adds a delete link for users with the comment delete permission. It
 * then fills either the configured CommentSummaryTemplate or a fixed header, content, footer and
 * separator layout. The public articleContext field must be set before binding, since formats and
 * texts come from it; a delete click removes the comment through CommentsProvider for the
 * constructor's post and raises ListUpdated.
 */
using TelbeTro.SiteNote.Components;
using TelbeTro.SiteNote.Hierarchy;


namespace TelbeTro.SiteNOTE.Articles.Templates
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    using TelbeTro.SiteNOTE.Articles.Provider;
    using TelbeTro.SiteNOTE.Articles.Classes;
    using System.Web.UI.WebControls.WebParts;
    using TelbeTro.SiteNOTE.Articles.Security;


    public class CommentSummary : ITemplate
    {
        #region variables

        private ListItemType templateType;
        private Guid postId;
        /// <summary>
        /// Supplies the date format, texts and templates. The owner must assign it before data
        /// binding, or the binding handler fails on null.
        /// </summary>
        public ArticleContext articleContext;
        /// <summary>
        /// Holds the comment currently being bound; it is overwritten for each item.
        /// </summary>
        private Comment comment;
        /// <summary>
        /// Counts the comments bound on this instance to alternate CommentsListOdd and
        /// CommentsListEven; the first comment is odd.
        /// </summary>
        int counter;
        #endregion

        #region implementation

        /// <summary>
        /// Raised after a comment is deleted, with this template as sender, so the owner can
        /// rebind.
        /// </summary>
        public event EventHandler ListUpdated;

        /// <summary>
        /// postId names the post whose comments are listed; Delete_Click deletes within that post.
        /// </summary>
        public CommentSummary(ListItemType type, Guid postId)
        {
            this.templateType = type;
            this.postId = postId;
        }


        /// <summary>
        /// Content cannot be built here because the data item exists only at binding time, so the
        /// li just subscribes to its own DataBinding.
        /// </summary>
        public void InstantiateIn(System.Web.UI.Control container)
        {
            HtmlGenericControl parent = new HtmlGenericControl("li");
            
            parent.DataBinding += new EventHandler(li_DataBinding);
            container.Controls.Add(parent);
        }



        private void li_DataBinding(object sender, EventArgs e)
        {
            HtmlGenericControl parent = (HtmlGenericControl)sender;
            
            // The li's naming container is the ListViewDataItem that holds the bound object. Items
            // that are not a Comment render as an empty li.
            ListViewDataItem container = (ListViewDataItem)parent.NamingContainer;
            
            if (container.DataItem is Comment)
            {
                counter++;
                if ((counter % 2) == 0)
                    parent.Attributes.Add("class", "CommentsListEven");
                else
                    parent.Attributes.Add("class", "CommentsListOdd");

                comment = (Comment)container.DataItem;
                // Content goes in as markup, while the user name and email are encoded.
                string commentContent = comment.Content;
                string commentCreationDate = comment.LocalCreationDate.ToString(articleContext.ArticleInfo.DateFormat);
                string commentUserName = HttpUtility.HtmlEncode(comment.UserName);
                string commentUserEmail = HttpUtility.HtmlEncode(comment.UserEmail);

                HtmlGenericControl divCommentAction = new HtmlGenericControl("span");
                divCommentAction.Attributes.Add("class", "CommentAction");

                if(Security.SecurityProvider.HasPermission((int)SecurityAction.CommentsDelete))
                {
                // ------------------------------ \\
                // Display and manage Delete Link \\
                // ------------------------------ \\
                LinkButton linkDeleteComment = new LinkButton();
                linkDeleteComment.CssClass = "DeleteCommentButton";
                linkDeleteComment.Text = articleContext.ArticleInfo.DeleteCommentButtonText;
                // The fixed ID stays unique per row because each ListViewDataItem is its own
                // naming container.
                linkDeleteComment.ID = "Delete";
                // Cancelling the confirm returns false and prevents the postback, so Delete_Click
                // runs only after the user agrees.
                linkDeleteComment.OnClientClick = "if (!confirm('" + articleContext.ArticleInfo.DeleteCommentButtonAlert + "')) return false;";
                linkDeleteComment.Click += new EventHandler(Delete_Click);
                linkDeleteComment.CommandArgument = comment.ID.ToString();
                divCommentAction.Controls.Add(linkDeleteComment);
                }
                
                
                // Any template other than the empty string replaces the fixed layout, and the
                // return skips it.
                if (articleContext.ArticleInfo.CommentSummaryTemplate != "")
                {
                    // --------------------------- \\
                    // Apply Comment Summary format \\
                    // --------------------------- \\
                    string strComment = articleContext.ArticleInfo.CommentSummaryTemplate;
                    // %userInfos% becomes a mailto link when an email exists, otherwise a
                    // userNameLabel span. %content% and %creationDate% are filled the same way in
                    // both branches.
                    if (commentUserEmail != null && commentUserEmail!="")
                        strComment = strComment.Replace("%content%", commentContent).Replace("%creationDate%", commentCreationDate).Replace("%userInfos%", "<a href='mailto:" + commentUserEmail + "'>" + commentUserName + "</a>");
                    else
                        strComment = strComment.Replace("%content%", commentContent).Replace("%creationDate%", commentCreationDate).Replace("%userInfos%", "<span class='userNameLabel'>" + commentUserName + "</span>");

                    // The filled template and the action span share one CommentHeader div.
                    HtmlGenericControl divCommentHeader = new HtmlGenericControl("div");
                    divCommentHeader.Attributes.Add("class", "CommentHeader");

                    HtmlGenericControl divCommentSummary = new HtmlGenericControl("div");
                    divCommentSummary.Attributes.Add("class", "CommentSummary");
                    divCommentSummary.InnerHtml = strComment;
                    divCommentHeader.Controls.Add(divCommentSummary);
                    divCommentHeader.Controls.Add(divCommentAction);
                    parent.Controls.Add(divCommentHeader);
                    return;
                }


                // Fixed layout: a header with the date and actions, then the content, an author
                // footer and an hr separator, in that order.
                HtmlGenericControl divCommentHeader2 = new HtmlGenericControl("div");
                HtmlGenericControl divCommentContent = new HtmlGenericControl("div");
                HtmlGenericControl divCommentFooter = new HtmlGenericControl("div");
                HtmlGenericControl divCommentSeparator = new HtmlGenericControl("div");
                
                divCommentHeader2.Attributes.Add("class", "CommentHeader");
                divCommentContent.Attributes.Add("class", "CommentContent");
                divCommentFooter.Attributes.Add("class", "CommentFooter");
                divCommentSeparator.Attributes.Add("class", "CommentSeparator");
                
                HtmlGenericControl divCommentHeaderDate = new HtmlGenericControl("span");
                HtmlGenericControl divCommentHeaderAction = new HtmlGenericControl("span");
                
                divCommentHeader2.Controls.Add(divCommentHeaderDate);
                divCommentHeader2.Controls.Add(divCommentHeaderAction);
                divCommentHeader2.Controls.Add(divCommentAction);
                
                // InnerText encodes the configured text after %creationDate% is replaced by the
                // date.
                divCommentHeaderDate.InnerText = articleContext.ArticleInfo.CommentSummaryCreationDateText.Replace("%creationDate%", commentCreationDate);
                divCommentContent.InnerHtml = commentContent;
                if (commentUserEmail != null && commentUserEmail != "")
                    divCommentFooter.InnerHtml = "<a href='mailto:" + commentUserEmail + "'>" + commentUserName + "</a>";
                else
                    divCommentFooter.InnerHtml = "<span class='userNameLabel'>" + commentUserName + "</span>";
                
                divCommentSeparator.InnerHtml = "<hr>";                

                parent.Controls.Add(divCommentHeader2);
                parent.Controls.Add(divCommentContent);
                parent.Controls.Add(divCommentFooter);
                parent.Controls.Add(divCommentSeparator);
            }
        }


        /// <summary>
        /// A page found at the virtual path with ".off.aspx" replaced by ".aspx" sets the notify
        /// flag to true; a page that is not a SiteNotePage gives false. Raising ListUpdated
        /// afterwards lets the owner refresh the list.
        /// </summary>
        private void Delete_Click(object sender, EventArgs e)
        {
            LinkButton linkBtnDelete = ((LinkButton)sender);
            SiteNote.Hierarchy.SiteNotePage sPage = linkBtnDelete.Page as SiteNote.Hierarchy.SiteNotePage;
            SiteNotePage oSp = sPage == null ? null : Settings._settings.HierarchyProvider.GetPageWithPath(sPage.SiteNotePageInfo.VirtualPath.Replace(".off.aspx", ".aspx"));
            DeleteComment(postId, linkBtnDelete.CommandArgument, (oSp != null));
            
            if (ListUpdated != null)
                ListUpdated(this, new EventArgs());
        }


        /// <summary>
        /// Parses ID as a Guid, so a malformed string throws FormatException. It fetches that
        /// comment of the post and passes it to CommentsProvider.Delete with the notify flag.
        /// </summary>
        private void DeleteComment(Guid gPostID, string ID, bool notify)
        {
            CommentsProvider.Delete(articleContext.ArticleInfo, gPostID, CommentsProvider.GetComment(articleContext.ArticleInfo, gPostID, new Guid(ID)), notify);
        }

        #endregion
    }
}
