/*
 * Web control that, during OnInit, builds a follow-up entry block with a label, a rich-text editor
 * and an add button when CRUDMode calls for it. Its build steps match CommentControl's apart from
 * IDs, CSS classes, the ArticleInfo texts used and the store call. A click passes the editor text
 * to FollowUpsProvider.Add for PostId, raises ListUpdated and clears the editor. CRUDMode, PostId
 * and articleContext must be set before Init runs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.Security;
using TelbeTro.SiteNOTE.Articles.Provider;
using TelbeTro.SiteNOTE.Articles.Classes;


using TelbeTro.SiteNote;
using TelbeTro.SiteNote.Components;

using CuteEditor;
using Utils = TelbeTro.SiteNote.Components.Utils;

namespace TelbeTro.SiteNOTE.Articles.Controls
{
    [DefaultProperty("Text"),
        ToolboxData("<{0}:Post runat=server></{0}:Post>")]
    public class FollowUpControl : WebControl
    {
        
        TextBox ContentTextBox = default(TextBox);
        LinkButton AddButton = default(LinkButton);

        /// <summary>
        /// Read once in OnInit. Read mode adds no children, while Create and any mode without its
        /// own case build the entry form.
        /// </summary>
        public CRUDMode CRUDMode;
        public System.Guid PostId;
        private Label ContentLabel = default(Label);
        private Editor ContentEditor = default(Editor);

        public event EventHandler ListUpdated;
        
        /// <summary>
        /// Source of the label and button texts, and of the ArticleInfo handed to
        /// FollowUpsProvider. A null value makes BindCreate throw.
        /// </summary>
        public ArticleContext articleContext = null;
         
        protected override void OnInit(EventArgs e)
        {
            // Children are rebuilt in Init on every request with fixed IDs, so the posted editor
            // text and the button click map back to them on postback.
            base.OnInit(e);

             
            switch (CRUDMode)
            {
                case CRUDMode.Read:
                    BindRead();
                    break;

                case CRUDMode.Create:
                    BindCreate();
                    break;

                case CRUDMode.Delete:
                    BindDelete();
             break;
                       
                default:
                    BindCreate();
                    break;
            }
                   
        }

        private void BindRead()
        {
            
            
        }

        private Label FollowUpAddLabel = default(Label);
        
        
        private void BindCreate()
        {
            FollowUpAddLabel = new Label();
            FollowUpAddLabel.Text = articleContext.ArticleInfo.FollowUpAddLabel;
            FollowUpAddLabel.Attributes.Add("class", "FollowUpsAddTitle");

            ContentEditor = new Editor();
            ContentEditor.ID = "FollowUpContent";
            ContentEditor.Attributes.Add("class", "FollowUpsAddContentTextBox");

            ContentEditor.EnableStripScriptTags = true;
            ContentEditor.ShowBottomBar = false;
            ContentEditor.Width = new Unit("100%");
            ContentEditor.EditorWysiwygModeCss = "";
            
            
            // The configuration path and the stylesheet list each check IncludeInSiteNote. Inside
            // SiteNote both come from settings under the application path; otherwise they come
            // from fixed root paths.
            if (BasePostsWebPart.IncludeInSiteNote())
            {
                ContentEditor.ConfigurationPath = Utils._ApplicationPath + Settings._settings.VirtualPath + "/Admin/CuteSoft_Client/CuteEditor/Configuration/AutoConfigure/Articles.config";
            }
            else
            {
                ContentEditor.ConfigurationPath = "/CuteSoft_Client/CuteEditor/Configuration/AutoConfigure/Articles.config";
            }


            string[] stylesheets;

            if (BasePostsWebPart.IncludeInSiteNote())
            {
                // Each entry is prefixed with a comma and the application path, and
                // %CurrentDesign% is substituted. The leading comma is then cut by the Substring
                // below, so ",Pa.css,Pb.css" becomes "Pa.css,Pb.css".
                stylesheets = Settings._settings.HtmlEditor.Stylesheet.Split(',');
                foreach (string stylesheet in stylesheets)
                {
                    ContentEditor.EditorWysiwygModeCss += "," + Utils._ApplicationPath + stylesheet.Replace("%CurrentDesign%", Utils.GetCurrentDesign());
                }

                if (ContentEditor.EditorWysiwygModeCss.Length > 0)
                {
                    ContentEditor.EditorWysiwygModeCss = ContentEditor.EditorWysiwygModeCss.Substring(1);
                }
            }
            else
            {
                ContentEditor.EditorWysiwygModeCss = "/Stylesheet/stylesheet.css";
            }


            // The name only chooses the upload folder. Errors are swallowed and keep "Anonymous",
            // so a failed lookup puts uploads under usersDirectories/Anonymous.
            string _authorName = "Anonymous";
            try
            {
                if (!String.IsNullOrEmpty(HttpContext.Current.User.Identity.Name))
                {
                    if (BasePostsWebPart.IncludeInSiteNote())
                    {
                        _authorName = Membership.GetUser(Utils._GetUserName(HttpContext.Current.User.Identity.Name)).UserName;
                    }
                    else
                    {
                        _authorName = HttpContext.Current.User.Identity.Name;
                    }
                }
            }
            catch
            { }


            ContentEditor.Setting["security:filenamePattern"] = "[\\s\\w]+$";

            // The folder is created on first use and set as the root of every gallery and of the
            // image browser, so this editor's uploads go into the author's folder.
            string sContentDirectory = Utils._ApplicationPath + "usersDirectories/" + _authorName;
            if (!System.IO.Directory.Exists(Utils._MapPath(sContentDirectory)))
            {
                System.IO.Directory.CreateDirectory(Utils._MapPath(sContentDirectory));
            }

            ContentEditor.Setting["security:FlashGalleryPath"] = sContentDirectory;
            ContentEditor.Setting["security:ImageGalleryPath"] = sContentDirectory;
            ContentEditor.Setting["security:MediaGalleryPath"] = sContentDirectory;
            ContentEditor.Setting["security:FilesGalleryPath"] = sContentDirectory;
            ContentEditor.Setting["security:ImageBrowserPath"] = sContentDirectory;

            // Each upload kind has the same 20000 limit as in CommentControl.
            ContentEditor.SetSecurityMaxDocumentSize(20000);
            ContentEditor.SetSecurityMaxFlashSize(20000);
            ContentEditor.SetSecurityMaxImageSize(20000);
            ContentEditor.SetSecurityMaxMediaSize(20000);
            ContentEditor.SetSecurityMaxTemplateSize(20000);



            HtmlGenericControl quickFollowUp = new HtmlGenericControl("div");

            quickFollowUp.Attributes.Add("class", "FollowUpsAddContentBlock");


            quickFollowUp.Controls.Add(FollowUpAddLabel);

            quickFollowUp.Controls.Add(ContentEditor);

            AddButton = new LinkButton();
            AddButton.ID = "AddFollowUpButton";
            AddButton.CssClass = "AddFollowUpButton";
            AddButton.Text = articleContext.ArticleInfo.AddFollowUpButtonText;
            // Attached again on each request because the button is recreated; a postback click
            // needs it to reach Add_Click.
            AddButton.Click += new EventHandler(Add_Click);



            quickFollowUp.Controls.Add(AddButton);

            this.Controls.Add(quickFollowUp);

        }
        
        
        private void BindDelete()
        {

        }
   

        private void Add_Click(object sender, EventArgs e)
        {
            // Only an exactly empty string is skipped. Whitespace-only text passes, AddFollowUp
            // stores nothing, and ListUpdated still fires before the editor is cleared.
            if (ContentEditor.Text != "")
            {
                AddFollowUp(this.PostId, ContentEditor.Text);
                if (ListUpdated != null)
                {
                    ListUpdated(this, new EventArgs());
                }
                ContentEditor.Text = "";
            }
        }

        public void AddFollowUp(System.Guid gID, string sContent)
        {
            // A null sContent throws on Trim, and text that is blank after trimming is dropped.
            if (sContent.Trim() != "")
            {
                // Only Content is set, and the FollowUp constructor supplies the Guid and UTC
                // creation time. Unlike CommentControl.AddComment, no author name, email or
                // publish flag is passed.
                FollowUpsProvider.Add(this.articleContext.ArticleInfo, gID, new FollowUp
                {
                    Content = sContent
                });
            }


        }






    }
}
