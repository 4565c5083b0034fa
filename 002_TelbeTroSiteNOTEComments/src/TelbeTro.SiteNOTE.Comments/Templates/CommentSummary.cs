/*
 * Builds each entry of a comment ListView. InstantiateIn adds an empty li, and its DataBinding
 * handler later fills it from the bound Comment, using the formats and texts in the CommentsInfo
 * set through CommentsData. The counter field gives items bound through the same template instance
 * alternating even and odd CSS classes. When the user holds the checked permission, a Delete link
 * button carries the comment ID. Clicking it deletes that comment for the post ID given to the
 * constructor and then raises ListUpdated so the host can refresh the list.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using TelbeTro.SiteNOTE.Comments.Classes;
using TelbeTro.SiteNOTE.Comments.Provider;
using TelbeTro.SiteNOTE.Comments.Security;

namespace TelbeTro.SiteNOTE.Comments.Templates
{
    /// <summary>
    /// Create a simple template for creating a summary control
    /// </summary>
    public class CommentSummary : ITemplate
    {
        //Declarations;
        ListItemType templateType;
        /// <summary>
        /// Holds the comment from the latest binding; each item overwrites it, so only the current
        /// binding reads it.
        /// </summary>
        Comment comment;
        /// <summary>
        /// Counts bound items that carry a Comment; it starts at zero, so the first such item
        /// reaches 1 and gets the odd class.
        /// </summary>
        int counter;
        event EventHandler onListUpdated;
        CommentsInfo commInfo;

        //Declare the Event to fire when the page attempts to DELETE an item
        /// <summary>
        /// Deleting A Comment Event
        /// </summary>
        public event EventHandler ListUpdated
        {
            add { onListUpdated += value; }
            remove { onListUpdated -= value; }
        }

        /// <summary>
        /// Sets the CommentsInfo for this Summary
        /// </summary>
        public CommentsInfo CommentsData
        {
            // The setter is write-only, and the binding handler reads commInfo for the date
            // format, template and texts, so this must be set before data binding.
            set
            {
                this.commInfo = value;
            }
        }

        /// <summary>
        /// Stays empty unless the two-argument constructor is used; Delete_Click passes it to the
        /// provider.
        /// </summary>
        Guid postId = Guid.Empty;

        public CommentSummary(ListItemType type)
        {
            this.templateType = type;
        }

        public CommentSummary(ListItemType type, Guid postId)
        {
            this.templateType = type;
            this.postId = postId;
        }

        public void InstantiateIn(System.Web.UI.Control container)
        {
            //Create a blank control
            HtmlGenericControl li;
            // The li is left empty here because its contents are filled in only when its
            // DataBinding event fires.
            li = new HtmlGenericControl("li");
            //Attach a databinding so the details can be shown.
            li.DataBinding += new EventHandler(li_DataBinding);

            //Attach the control
            container.Controls.Add(li);

        }

        void li_DataBinding(object sender, EventArgs e)
        {
            HtmlGenericControl li = (HtmlGenericControl)sender;
            // The cast requires the li's naming container to be a ListViewDataItem, so this
            // template works only inside a ListView.
            ListViewDataItem container = (ListViewDataItem)li.NamingContainer;

            // If the data item is not a Comment, the li stays empty and counter does not advance.
            comment = container.DataItem as Comment;
            if (comment != null)
            {
                counter++;
                // For example, the third bound comment makes counter 3, and 3 % 2 is 1, so that
                // item gets CommentsListOdd.
                if (counter % 2 == 0)
                {
                    li.Attributes.Add("class", "CommentsListEven");
                }
                else
                {
                    li.Attributes.Add("class", "CommentsListOdd");
                }

                // The content, name and email are HTML-encoded here because they are later written
                // into InnerHtml; the date uses the configured DateFormat.
                string content = HttpUtility.HtmlEncode(comment.Content);
                string creationDate = comment.LocalCreationDate.ToString(commInfo.DateFormat);
                string name = HttpUtility.HtmlEncode(comment.UserName);
                string email = HttpUtility.HtmlEncode(comment.UserEmail);
                //Declare all the controls being used.

                HtmlGenericControl spDel = new HtmlGenericControl("span");
                // spDel goes into the header in both layouts; without the permission it stays
                // empty.
                spDel.Attributes.Add("class", "CommentAction");

                // A delete button is built only when SecurityProvider grants this permission value
                // to the current user.
                if (SecurityProvider.HasPermission(137438953472ul))
                {
                    LinkButton btnDel = new LinkButton();
                    btnDel.CssClass = "DeleteCommentButton";

                    //Set the Text for the Button
                    btnDel.Text = "Delete";
                    btnDel.ID = "Delete";
                    // If the user declines the browser confirm prompt, the script returns false,
                    // so the postback and Delete_Click run only after confirmation.
                    btnDel.OnClientClick = "if (!confirm('"+commInfo.DeleteCommentButtonAlert+"')) return false;";

                    //Attach the Delete event.
                    btnDel.Click += new EventHandler(Delete_Click);

                    // Make the Deleted item the CommandArgument - this is the Item key by which it is deleted
                    btnDel.CommandArgument = comment.ID.ToString();
                    spDel.Controls.Add(btnDel);
                }

                // A non-empty CommentSummaryTemplate replaces the default layout, with %content%,
                // %creationDate% and %userInfos% substituted into it.
                if (commInfo.CommentSummaryTemplate != "")
                {
                    //Summary here
                    string summaryTemplate = commInfo.CommentSummaryTemplate;
                    // With an email, the name becomes a mailto link; otherwise it is shown in a
                    // plain span.
                    if ((email != null) && (email != ""))
                    {
                        summaryTemplate = summaryTemplate.Replace("%content%", content).Replace("%creationDate%", creationDate).Replace("%userInfos%", "<a href='mailto:" + email + "'>" + name + "</a>");
                    }
                    else
                    {
                        summaryTemplate = summaryTemplate.Replace("%content%", content).Replace("%creationDate%", creationDate).Replace("%userInfos%", "<span class='userNameLabel'>" + name + "</span>");
                    }

                    HtmlGenericControl divHeader = new HtmlGenericControl("div");
                    divHeader.Attributes.Add("class", "CommentHeader");

                    HtmlGenericControl divSummary = new HtmlGenericControl("div");
                    divSummary.Attributes.Add("class", "CommentSummary");

                    divSummary.InnerHtml = summaryTemplate;

                    divHeader.Controls.Add(divSummary);
                    divHeader.Controls.Add(spDel);
                    li.Controls.Add(divHeader);
                }
                else
                {
                    //Default View here
                    HtmlGenericControl divHeader = new HtmlGenericControl("div");
                    HtmlGenericControl divBody = new HtmlGenericControl("div");
                    HtmlGenericControl divFooter = new HtmlGenericControl("div");
                    HtmlGenericControl divDel = new HtmlGenericControl("div");

                    divHeader.Attributes.Add("class", "CommentHeader");
                    divBody.Attributes.Add("class", "CommentContent");
                    divFooter.Attributes.Add("class", "CommentFooter");
                    divDel.Attributes.Add("class", "CommentSeparator");

                    //declare the items that are being used in the header
                    HtmlGenericControl spHeader = new HtmlGenericControl("span");
                    HtmlGenericControl lblHeaderSub = new HtmlGenericControl("span");
                    divHeader.Controls.Add(spHeader);
                    divHeader.Controls.Add(lblHeaderSub);
                    divHeader.Controls.Add(spDel);

                    // Only %creationDate% is substituted in this header text.
                    spHeader.InnerText = commInfo.CommentSummaryCreationDateText.Replace("%creationDate%", creationDate);
                    divBody.InnerHtml = content;

                    if ((email != null) && (email != ""))
                    {
                        divFooter.InnerHtml = "<a href='mailto:" + email + "'>" + name + "</a>";
                    }
                    else
                    {
                        divFooter.InnerHtml = "<span class='userNameLabel'>" + name + "</span>";
                    }

                    divDel.InnerHtml = "<hr>";
                    
                    li.Controls.Add(divHeader);
                    li.Controls.Add(divBody);
                    li.Controls.Add(divFooter);
                    li.Controls.Add(divDel);
                }
            }
        }

        void Delete_Click(object sender, EventArgs e)
        {
            // CommandArgument holds the comment ID string set during binding.
            DeleteComment(this.postId, ((LinkButton)sender).CommandArgument);

            // The event is raised only after the delete call returns; with no subscribers, nothing
            // further happens.
            if (onListUpdated != null)
            {
                onListUpdated(this, new EventArgs());
            }
        }

        void DeleteComment(Guid gPostID, string ID)
        {
            // The comment is fetched by post ID and the parsed Guid before it is deleted; new Guid
            // throws a FormatException if ID is not a valid Guid string.
            CommentsProvider.Delete(gPostID, CommentsProvider.GetComment(gPostID, new Guid(ID)));
        }
    }
}
