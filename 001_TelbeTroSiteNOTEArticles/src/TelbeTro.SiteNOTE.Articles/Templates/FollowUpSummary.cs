/*
 * Item template for the follow-ups ListView, built the same way as the comment template.
 * InstantiateIn adds an empty element for each item, and div_DataBinding fills it once the
 * FollowUp is bound. It sets alternating classes, adds a delete link for users with the
 * PostsDelete permission, then renders either the configured FollowUpSummaryTemplate or a fixed
 * layout. articleContext must be set by the owner before binding. Deleting goes through
 * FollowUpsProvider for the constructor's post and then raises ListUpdated.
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


    public class FollowUpSummary : ITemplate
    {
        #region variables

        private ListItemType templateType;
        private Guid postId;
        /// <summary>
        /// Source of the date format, texts and templates; it must be set before binding.
        /// </summary>
        public ArticleContext articleContext;
        /// <summary>
        /// The follow-up currently being bound; it is replaced on each item.
        /// </summary>
        private FollowUp followUp;
        /// <summary>
        /// Count of follow-ups bound on this instance; odd counts give FollowUpsListOdd and even
        /// counts FollowUpsListEven.
        /// </summary>
        int counter;

        #endregion

        #region implementation

        /// <summary>
        /// Raised after a delete so the owner can rebind the list.
        /// </summary>
        public event EventHandler ListUpdated;        

        public FollowUpSummary(ListItemType type, Guid postId)
        {
            this.templateType = type;
            this.postId = postId;
        }


        public void InstantiateIn(System.Web.UI.Control container)
        {
            // The parameterless HtmlGenericControl renders as a span. Its content waits for
            // DataBinding because the data item exists only then.
            HtmlGenericControl parent = new HtmlGenericControl();

            parent.DataBinding += new EventHandler(div_DataBinding);
            container.Controls.Add(parent);
        }



        private void div_DataBinding(object sender, EventArgs e)
        {
            HtmlGenericControl parent = (HtmlGenericControl)sender;
            // Data items that are not a FollowUp leave the element empty.
            ListViewDataItem container = (ListViewDataItem)parent.NamingContainer;
            if (container.DataItem is FollowUp)
            {
                counter++;
                if ((counter % 2) == 0)
                    parent.Attributes.Add("class", "FollowUpsListEven");
                else
                    parent.Attributes.Add("class", "FollowUpsListOdd");

                followUp = (FollowUp)container.DataItem;
                string followUpContent = followUp.Content;
                string followUpCreationDate = followUp.LocalCreationDate.ToString(articleContext.ArticleInfo.DateFormat);
                string followUpLastUpdate = followUp.LocalLastUpdate.ToString(articleContext.ArticleInfo.DateFormat);

                // When the formatted last update equals this fixed text it is blanked, so
                // %lastUpdate% renders as nothing.
                if (followUpLastUpdate == "01/01/01 01:00") { followUpLastUpdate = ""; }

                string followUpUserName = HttpUtility.HtmlEncode(followUp.UserName);
                string followUpUserEmail = HttpUtility.HtmlEncode(followUp.UserEmail);

                HtmlGenericControl divFollowUpAction = new HtmlGenericControl("span");
                divFollowUpAction.Attributes.Add("class", "FollowUpAction");

                // Deleting follow-ups is gated on the PostsDelete permission.
                if(SecurityProvider.HasPermission((int)SecurityAction.PostsDelete))
                {
                // ------------------------------ \\
                // Display and manage Delete Link \\
                // ------------------------------ \\
                LinkButton linkDeleteFollowUp = new LinkButton();
                linkDeleteFollowUp.CssClass = "DeleteFollowUpButton";
                linkDeleteFollowUp.Text = articleContext.ArticleInfo.DeleteFollowUpButtonText;
                linkDeleteFollowUp.ID = "Delete";
                // Cancelling the confirm returns false and blocks the postback.
                linkDeleteFollowUp.OnClientClick = "if (!confirm('" + articleContext.ArticleInfo.DeleteFollowUpButtonAlert + "')) return false;";
                linkDeleteFollowUp.Click += new EventHandler(Delete_Click);
                // The follow-up ID reaches Delete_Click through CommandArgument.
                linkDeleteFollowUp.CommandArgument = followUp.ID.ToString();
                divFollowUpAction.Controls.Add(linkDeleteFollowUp);
                }
                
                // Any template other than the empty string replaces the fixed layout, and the
                // return skips it.
                if (articleContext.ArticleInfo.FollowUpSummaryTemplate != "")
                {
                    // ------------------------ \\
                    // Apply FollowUp Summary format \\
                    // ------------------------ \\
                    string strFollowUp = articleContext.ArticleInfo.FollowUpSummaryTemplate;
                    // Five placeholders are filled: the content as markup, the creation and last
                    // update dates, and the encoded user name and email. The last update may be
                    // empty because of the check above.
                    strFollowUp = strFollowUp.Replace("%content%", followUpContent).Replace("%creationDate%", followUpCreationDate).Replace("%userName%", followUpUserName).Replace("%userEmail%", followUpUserEmail).Replace("%lastUpdate%", followUpLastUpdate);

                    HtmlGenericControl divFollowUpHeader = new HtmlGenericControl("div");
                    divFollowUpHeader.Attributes.Add("class", "FollowUpHeader");

                    HtmlGenericControl divFollowUpSummary = new HtmlGenericControl("div");
                    divFollowUpSummary.Attributes.Add("class", "FollowUpSummary");
                    divFollowUpSummary.InnerHtml = strFollowUp;

                    divFollowUpHeader.Controls.Add(divFollowUpSummary);
                    divFollowUpHeader.Controls.Add(divFollowUpAction);
                    parent.Controls.Add(divFollowUpHeader);
                    return;
                }


                // Fixed layout: a header with the creation date and actions, the content, an
                // author footer (a mailto link when an email exists) and an hr separator. This
                // layout does not show the last update.
                HtmlGenericControl divFollowUpHeader2 = new HtmlGenericControl("div");
                HtmlGenericControl divFollowUpContent = new HtmlGenericControl("div");
                HtmlGenericControl divFollowUpFooter = new HtmlGenericControl("div");
                HtmlGenericControl divFollowUpSeparator = new HtmlGenericControl("div");
                
                divFollowUpHeader2.Attributes.Add("class", "FollowUpHeader");
                divFollowUpContent.Attributes.Add("class", "FollowUpContent");
                divFollowUpFooter.Attributes.Add("class", "FollowUpFooter");
                divFollowUpSeparator.Attributes.Add("class", "FollowUpSeparator");
                
                HtmlGenericControl divFollowUpHeaderDate = new HtmlGenericControl("span");
                HtmlGenericControl divFollowUpHeaderAction = new HtmlGenericControl("span");
                
                divFollowUpHeader2.Controls.Add(divFollowUpHeaderDate);
                divFollowUpHeader2.Controls.Add(divFollowUpHeaderAction);
                divFollowUpHeader2.Controls.Add(divFollowUpAction);
                
                divFollowUpHeaderDate.InnerText = articleContext.ArticleInfo.FollowUpSummaryCreationDateText.Replace("%creationDate%", followUpCreationDate);
                divFollowUpContent.InnerHtml = followUpContent;
                if (followUpUserEmail != null && followUpUserEmail != "")
                    divFollowUpFooter.InnerHtml = "<a href='mailto:" + followUpUserEmail + "'>" + followUpUserName + "</a>";
                else
                    divFollowUpFooter.InnerHtml = "<span class='userNameLabel'>" + followUpUserName + "</span>";
                divFollowUpSeparator.InnerHtml = "<hr>";

                parent.Controls.Add(divFollowUpHeader2);
                parent.Controls.Add(divFollowUpContent);
                parent.Controls.Add(divFollowUpFooter);
                parent.Controls.Add(divFollowUpSeparator);
            }
        }


        /// <summary>
        /// Unlike the comment template, there is no page lookup or notify flag: it deletes and then
        /// raises ListUpdated.
        /// </summary>
        private void Delete_Click(object sender, EventArgs e)
        {
            LinkButton linkBtnDelete = ((LinkButton)sender);

            DeleteFollowUp(postId, linkBtnDelete.CommandArgument);
            
            if (ListUpdated != null)
                ListUpdated(this, new EventArgs());
        }


        /// <summary>
        /// new Guid throws FormatException on a malformed ID. The follow-up is fetched within the
        /// post and passed to FollowUpsProvider.Delete.
        /// </summary>
        private void DeleteFollowUp(Guid gPostID, string ID)
        {
            FollowUpsProvider.Delete(articleContext.ArticleInfo, gPostID, FollowUpsProvider.GetFollowUp(articleContext.ArticleInfo, gPostID, new Guid(ID)));
        }
        #endregion
    }
}
