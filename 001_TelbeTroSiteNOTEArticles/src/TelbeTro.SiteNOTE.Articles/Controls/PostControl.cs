/*
 * Shows one post of an article list as an ASP.NET web control: either a read-only view with
 * follow-ups, comments and navigation, or an add/update form with a rich-text editor and a file
 * upload. OnInit picks a builder from CRUDMode, so articleContext, PostId and CRUDMode must be set
 * before Init. The builders create the child controls and wire their Click handlers, which call
 * PostsProvider and then raise ListUpdated. Uploads are saved in a per-session temporary folder
 * with a ".resx" suffix and referenced in the content as [File]name[/File] markers. When the post
 * is saved, MoveFilesfromTMPFolder moves those files to names prefixed with the post ID, and
 * BindRead turns the markers into GetFile.aspx links.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using TelbeTro.SiteNOTE.Articles.Classes;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TelbeTro.SiteNOTE.Articles.Templates;
using System.Text;
using TelbeTro.SiteNOTE.Articles.Provider;
using TelbeTro.SiteNOTE.Articles.Security;

using System.IO;
using System.Web;
using System.Security.Policy;
using System.ComponentModel;
using System.ComponentModel.Design;
using TelbeTro.SiteNote.Components;
using System.Web.Security;
using TelbeTro.SiteNote.Hierarchy;

using System.Diagnostics;
using Utils = TelbeTro.SiteNote.Components.Utils;

namespace TelbeTro.SiteNOTE.Articles.Controls
{
    /// <summary>
    /// Designer metadata: dropping the control from the toolbox inserts a Post tag with
    /// runat=server.
    /// </summary>
    [
    DefaultProperty("Text"),
    ToolboxData("<{0}:Post runat=server></{0}:Post>")
    ]

    public class PostControl : WebControl
    {
       
        /// <summary>
        /// Supplies the ArticleInfo settings (texts, paths, flags) and the list state (sort, pager)
        /// used by the builders. The Read, Create and Update builders dereference it, so it must be
        /// assigned before OnInit.
        /// </summary>
        public ArticleContext articleContext;

        /// <summary>
        /// Created only in BindComments. Comment_ListUpdated rebinds it in place.
        /// </summary>
        private ListView ListViewComments;
        private CommentControl Comment;
        /// <summary>
        /// Stays null until BindFollowUps runs. FollowUp_ListUpdated uses that null to decide
        /// whether to build the list or just rebind it.
        /// </summary>
        private ListView ListViewFollowUps;
        private FollowUpControl FollowUp;

        /// <summary>
        /// Created only in BindCreate. FileUploadButton_Click, Add_Click and Update_Click read or
        /// append to its Text, so those handlers rely on the form having been built in this
        /// request.
        /// </summary>
        private CuteEditor.Editor editor;
        private TextBox TitleTextBox;
        public FileUpload FileUploadBox;
        private LinkButton AddButton;
        private LinkButton UpdateButton;
        private LinkButton CancelButton;
        private LinkButton FileUploadButton;        
        private LinkButton SubscribeButton;
        private LinkButton UnSubscribeButton;
        private LinkButton BackButton;

        /// <summary>
        /// Read by OnInit to choose the builder. A value matched by no case falls back to the empty
        /// Create form.
        /// </summary>
        public CRUDMode CRUDMode;
        /// <summary>
        /// Identifies the post that is read or edited, and is handed to the comment and follow-up
        /// children. At Guid.Empty, RenderContents skips its existence check.
        /// </summary>
        public Guid PostId;

        //Details Read
        private Label ContentLabel;
        private Label TitleLabelDetail;
        private Label DateLabel;

        //CRUD
        private Label PostAddLabel;
        private Label TitleTextBoxLabel;
        private Label ContentTextBoxLabel;
        private Label FileUploadBoxLabel;
        private Label FileUploadResultLabel;

        //Comments / Follow-ups
        private Label CommentsTitleLabel;
        private Label FollowUpsTitleLabel;

        /// <summary>
        /// Raised by Add, Update and Cancel so a containing list can refresh. Add raises it even
        /// when AddPost stored nothing because the title or content was blank.
        /// </summary>
        public event EventHandler ListUpdated;

        /// <summary>Where this session's uploads wait until their post is saved.</summary>
        private string UploadDirectoryPath
        {
            // The trailing separator lets callers append a file name directly. For example, a
            // directory C:\a and session id s1 on Windows give C:\a\tmpFiles_\s1\. Because the
            // session id is part of the path, one session's uploads are never seen by another.
            get { return articleContext.ArticleInfo.AbsoluteDirectoryPath + Path.DirectorySeparatorChar + "tmpFiles_" + Path.DirectorySeparatorChar + Context.Session.SessionID + Path.DirectorySeparatorChar; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The builders run during Init, so the dynamically created buttons exist again on
            // postback before ASP.NET restores view state and dispatches their Click events.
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
                case CRUDMode.Update:
                    BindUpdate();
                    break;
                default:
                    BindCreate();
                    break;
            }
        }

        /// <summary>
        /// Shared by every CommentSummary item and by the CommentCreate form. It reloads the
        /// comments oldest first into the list built by BindComments, which BindRead always creates
        /// before either of those sources exists.
        /// </summary>
        void Comment_ListUpdated(object sender, EventArgs e)
        {
            ListViewComments.DataSource = CommentsProvider.GetComments(articleContext.ArticleInfo, PostId).OrderBy(c => c.CreationDate);
            ListViewComments.DataBind();
        }

        /// <summary>
        /// Without an existing list, this appends a new follow-up heading and list, loaded from a
        /// fresh read of the post, at the end of this control. Otherwise it only rebinds the
        /// existing list, oldest first.
        /// </summary>
        void FollowUp_ListUpdated(object sender, EventArgs e)
        {
            if (ListViewFollowUps == null)
            {
                //we are in comments create mode, need to rebind from post

                BindFollowUps(this, PostsProvider.GetPost(articleContext.ArticleInfo, PostId));

            }
            else
            {
                ListViewFollowUps.DataSource = TelbeTro.SiteNOTE.Articles.Provider.FollowUpsProvider.GetFollowUps(articleContext.ArticleInfo, PostId).OrderBy(c => c.CreationDate);
                ListViewFollowUps.DataBind();
            }
        }

        /// <summary>
        /// Controls are added in rendered order: top navigation, then either the read-only post or
        /// the edit form, then comments, actions and bottom navigation. If the post no longer
        /// exists, only the two navigation blocks are added.
        /// </summary>
        private void BindRead()
        {
            BindNavigate(this, "Top");

            Post post = PostsProvider.GetPost(articleContext.ArticleInfo, PostId);
            if (post != null)
            {
                string content = post.Content;
                // This runs before the file markers become links. The generated links quote href
                // with single quotes, which the nofollow pattern does not match, so they are never
                // given the attribute.
                if (articleContext.ArticleInfo.NoFollowLinks)
                {
                    content=AddNofollowAttribute(content);
                }
                // Markers are searched in content while replacements go into this copy, so the
                // scan is not affected by links already inserted.
                string contentToDisplay = content;
                if (content.Contains("[File]"))
                {
                    string attachment;

                    string sAbsoluteDirectoryPath;
                    if (BasePostsWebPart.IncludeInSiteNote())
                    {
                        // Replacing ".off.aspx" before ".aspx" matters. For example,
                        // /Site/News.off.aspx becomes /Site/News and then /Site/News/Persist. The
                        // other order would leave /Site/News.off.
                        string virtualPath = Context.Request.Url.AbsolutePath.Replace(".off.aspx","").Replace(".aspx","");
                        string pageDirectory = virtualPath + "/Persist";

                        sAbsoluteDirectoryPath = pageDirectory;
                    }
                    else
                    {
                        // Turns the physical article directory into an application-relative URL
                        // path: the mapped application root is swapped for "/" and backslashes
                        // become slashes.
                        sAbsoluteDirectoryPath = articleContext.ArticleInfo.AbsoluteDirectoryPath.Replace(Context.Server.MapPath(Context.Request.ApplicationPath), "/").Replace("\\","/");
                    }

                    //Get list between [File] [/File]
                    if (!sAbsoluteDirectoryPath.EndsWith("/"))
                    {
                        sAbsoluteDirectoryPath = sAbsoluteDirectoryPath + "/";
                    }
                    string[] files;
                    const string begin = "[File]";
                    // For example, "Intro[File]a.pdf[/File] end" splits into "Intro" and
                    // "a.pdf[/File] end". Only the second piece holds a closing tag, so attachment
                    // becomes "a.pdf".
                    files = content.Replace(begin, "|").Split('|');
                    foreach(var file in files)
                    {
                        if (file.Contains("[/File]"))
                        {
                            attachment = file.Substring(0, file.IndexOf("[/File]"));
                            // Uses the same post-ID-plus-underscore prefix that
                            // MoveFilesfromTMPFolder gives to moved files.
                            string filePath = post.ID + "_" + attachment;

                            if (BasePostsWebPart.IncludeInSiteNote())
                            {

                                // String.Replace swaps every occurrence of the same marker, so a
                                // file named twice gets a link at each place. A later pass for the
                                // same name finds nothing left to replace.
                                contentToDisplay = contentToDisplay.Replace(
                                                                                "[File]" + attachment + "[/File]",
                                                                                "<a target='_blank' href='" + Utils._ApplicationPath + Settings._settings.VirtualPath + "/WWW/GetFile.aspx?uri=:" + HttpContext.Current.Server.UrlEncode(sAbsoluteDirectoryPath + filePath) + "&attachment=true'>" + attachment + "</a>"
                                                                           );
                            }
                            else
                            {


                                // Outside SiteNote mode, the link targets GetFile.aspx at the
                                // application root, without the attachment flag and without the
                                // colon prefix on uri.
                                contentToDisplay = contentToDisplay.Replace(
                                                                                "[File]" + attachment + "[/File]",
                                                                                "<a target='_blank' href='" + VirtualPathUtility.AppendTrailingSlash(HttpContext.Current.Request.ApplicationPath) + "GetFile.aspx?uri=" + HttpContext.Current.Server.UrlEncode(sAbsoluteDirectoryPath + filePath) + "'>" + attachment + "</a>"
                                                                           );

                            }
                        }

                    }


                }

                //a visitor without a name owns no post
                string sUser = null;
                // In SiteNote mode the identity name goes through Utils._GetUserName and a
                // Membership lookup. Any exception, such as a member not being found, is swallowed
                // and leaves sUser null, so the viewer is treated as not the author.
                try
                {
                    if (!String.IsNullOrEmpty(HttpContext.Current.User.Identity.Name))
                    {
                        if (BasePostsWebPart.IncludeInSiteNote())
                        {
                            MembershipUser tUser = Membership.GetUser(Utils._GetUserName(HttpContext.Current.User.Identity.Name));

                            sUser = tUser.UserName;
                        }
                        else
                        {
                            sUser = HttpContext.Current.User.Identity.Name;
                        }
                    }
                }
                catch { }

                // Tracing is wrapped on its own so that a failure while writing diagnostics cannot
                // stop the post from being shown.
                try
                {
                    Trace.WriteLine("PostControl display infos: \n nb comments - " + post.NbComments + " \n post user: " + post.UserName + " \n current user: " + sUser);
                    Trace.Flush();

                }
                catch { };

                // The read-only view is used when the post has comments or the viewer is not its
                // author. An author whose post has no comments gets BindCreate(post), the update
                // form. An unnamed visitor has sUser null, which never equals the "Anonymous" name
                // that AddPost stores, so they get the read view.
                if (post.NbComments > 0 || post.UserName != sUser)
                {
                    TitleLabelDetail = new Label();
                    // The title is HTML-encoded, while ContentLabel below receives the stored HTML
                    // and generated links unencoded so that the markup renders.
                    TitleLabelDetail.Text = HttpUtility.HtmlEncode(post.Title);
                    TitleLabelDetail.ID = "TitleLabel";
                    TitleLabelDetail.Attributes.Add("class", "PostsReadTitle");
                    Controls.Add(TitleLabelDetail);

                    DateLabel = new Label();
                    // The %creationDate% token in the configured text is replaced by the post's
                    // local creation date, formatted with the article's DateFormat.
                    DateLabel.Text = articleContext.ArticleInfo.PostReadCreationDateText.Replace("%creationDate%", post.LocalCreationDate.ToString(articleContext.ArticleInfo.DateFormat));
                    DateLabel.ID = "DateLabel";
                    DateLabel.Attributes.Add("class", "PostsReadDate");
                    Controls.Add(DateLabel);

                    ContentLabel = new Label();
                    ContentLabel.Text = contentToDisplay;
                    ContentLabel.ID = "ContentLabel";
                    ContentLabel.Attributes.Add("class", "PostsReadContent");
                    Controls.Add(ContentLabel);


                    BindFollowUps(this, post);

                    //if user is owner of this post, add the possibility to post a follow-up
                    if ((post.UserName == sUser))
                    {
                        BindAddNewFollowUp(this);
                    }
                }
                else
                {
                    //owner of a post without comments may still edit it
                    BindCreate(post);
                }

                // Comments and actions follow both the read view and the edit form.
                BindComments(this, post);

                BindActions(this, post);

            }

            BindNavigate(this, "Bottom");
        }

        /// <summary>
        /// The post is looked up again at render time. If it was deleted after the controls were
        /// built, the whole body is replaced by PostRemovedMessage in a span with class
        /// PostRemoved. With PostId empty (the create form), no lookup is made.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (PostId == Guid.Empty)
            {
                
                base.RenderContents(writer);
            }
            else
            {
                //check if post still exists, if it has been removed, show the removal message
                Post post = PostsProvider.GetPost(articleContext.ArticleInfo, PostId);
                if (post != null)
                {
                    base.RenderContents(writer);
                }
                else
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "PostRemoved");
                    writer.RenderBeginTag(HtmlTextWriterTag.Span);
                    writer.WriteLine(articleContext.ArticleInfo.PostRemovedMessage);
                    writer.RenderEndTag();
                }
            }

        }


        private static string  AddNofollowAttribute(string sContent)
        {
            StringBuilder br = new StringBuilder(sContent);

            // Match href
            Regex myRegex = new Regex(@"<a[^>]+(?<href>href=""[\w:\/\.\?\=&%]*"")[^>]*>", RegexOptions.IgnoreCase);

            MatchCollection matches = myRegex.Matches(sContent);
            // Match positions refer to the original string, so each insertion shifts later ones by
            // the 16 characters of sNoFollow. This offset adds those shifts up.
            int offset = 0;

            foreach (Match myMatch in matches)
            {
                Group group = myMatch.Groups["href"];
                if (group.Success)
                {
                    foreach (Capture capture in group.Captures)
                    {
                        string sNoFollow = " rel=\"nofollow\" ";
                        br.Insert(capture.Index + capture.Length + offset, sNoFollow);
                        offset += sNoFollow.Length;
                   }
                }
            }

            return br.ToString();

        }


        /// <summary>
        /// Adds a heading and a ListView that uses FollowUpLayout, with a FollowUpSummary item
        /// template tied to this PostId. The items' ListUpdated events are routed to
        /// FollowUp_ListUpdated. Data is bound right away during Init, oldest first.
        /// </summary>
        private void BindFollowUps(Control parent, Post post)
        {

            //Title Follow-ups

            FollowUpsTitleLabel = new Label();
                FollowUpsTitleLabel.Text = articleContext.ArticleInfo.FollowUpsTitleLabel;
            FollowUpsTitleLabel.ID = "FollowUpsTitleLabel";
            FollowUpsTitleLabel.Attributes.Add("class", "PostsReadFollowUpsTitle");
            parent.Controls.Add(FollowUpsTitleLabel);

            ListViewFollowUps = new ListView();
            ListViewFollowUps.ID = "FollowUpsList";
            ListViewFollowUps.LayoutTemplate = new FollowUpLayout();

            FollowUpSummary summaryFollowUp = new FollowUpSummary(ListItemType.Item, PostId);
            summaryFollowUp.articleContext = articleContext;
            summaryFollowUp.ListUpdated += new EventHandler(FollowUp_ListUpdated);
            ListViewFollowUps.ItemTemplate = summaryFollowUp;
            ListViewFollowUps.DataSource = FollowUpsProvider.GetFollowUps(articleContext.ArticleInfo, PostId).OrderBy(c => c.CreationDate);
            ListViewFollowUps.DataBind();
            parent.Controls.Add(ListViewFollowUps);

        }
        /// <summary>
        /// Same pattern as BindFollowUps, but for comments: CommentLayout and a CommentSummary
        /// template, with item updates handled by Comment_ListUpdated. It must run before
        /// BindAddNewComment so the form's handler has a list to rebind.
        /// </summary>
        private void BindComments(Control parent, Post post)
        {
            CommentsTitleLabel = new Label();
            CommentsTitleLabel.Text = articleContext.ArticleInfo.CommentsTitleLabel;
            CommentsTitleLabel.ID = "CommentsTitleLabel";
            CommentsTitleLabel.Attributes.Add("class", "PostsReadCommentsTitle");
            parent.Controls.Add(CommentsTitleLabel);

            ListViewComments = new ListView();
            ListViewComments.ID = "CommentsList";
            ListViewComments.LayoutTemplate = new CommentLayout();

            CommentSummary commentLine = new CommentSummary(ListItemType.Item, PostId);
            commentLine.articleContext = articleContext;
            commentLine.ListUpdated += new EventHandler(Comment_ListUpdated);

            ListViewComments.ItemTemplate = commentLine;
            ListViewComments.DataSource = CommentsProvider.GetComments(articleContext.ArticleInfo, PostId).OrderBy(c => c.CreationDate);
            ListViewComments.DataBind();
            parent.Controls.Add(ListViewComments);
        }
        private void BindActions(Control parent, Post post)
        {
            BindSubscribe(parent, post);
            // The add-comment form lands after the comment list because BindRead calls
            // BindComments first.
            BindAddNewComment(parent);
        }

        /// <summary>
        /// The Back button works only on the client: its onclick passes the list state to
        /// ChangeAnchor and returns false, so no postback occurs. For example, sort Title,
        /// descending, 10 rows, page 2 gives "Post=List;sort=Title$desc;rows=10;index=2".
        /// </summary>
        private void BindNavigate(Control parent, string position)
        {
            HtmlGenericControl navigate = new HtmlGenericControl("div");
            navigate.Attributes.Add("class", "PostsNavigate" + position);

            BackButton = new LinkButton();
            // The position suffix keeps the Top and Bottom buttons' IDs distinct. The BackButton
            // field ends up holding the Bottom one.
            BackButton.ID = "BackButton" + position;
            BackButton.Text = articleContext.ArticleInfo.BackButtonText;
            string dir = "asc";
            if (articleContext.SortDirection.Equals(SortDirection.Descending))
            {
                dir = "desc";
            }
            BackButton.Attributes.Add("OnClick", "ChangeAnchor('Post=List;sort=" + articleContext.SortExpression  + "$" +dir +";rows=" + articleContext.PagerSize + ";index=" + articleContext.PagerIndex +"');return false;");


            navigate.Controls.Add(BackButton);

            parent.Controls.Add(navigate);
        }

        private void BindSubscribe(Control parent, Post post)
        {
            SubscribeButton = new LinkButton();
            SubscribeButton.CssClass = "SubscribeButton";
            SubscribeButton.Text = articleContext.ArticleInfo.SubscribeButtonText;
            SubscribeButton.Click += new System.EventHandler(SubscribeButton_Click);

            UnSubscribeButton = new LinkButton();
            UnSubscribeButton.CssClass = "UnSubscribeButton";
            UnSubscribeButton.Text = articleContext.ArticleInfo.UnSubscribeButtonText;
            UnSubscribeButton.Click += new System.EventHandler(UnSubscribeButton_Click);
        }
        /// <summary>
        /// Without the AddComment permission, nothing is added. Otherwise it adds a CommentControl
        /// in Create mode with the fixed ID CommentCreate, so it is found again on postback, and a
        /// new comment reloads the list through Comment_ListUpdated.
        /// </summary>
        private void BindAddNewComment(Control parent)
        {
            if (!SecurityProvider.HasPermission(Security.SecurityProvider.Permission.AddComment))
            {
                return;
            }
            Comment = new CommentControl();
            Comment.CRUDMode = CRUDMode.Create;
            Comment.PostId = PostId;
            Comment.articleContext = articleContext;
            Comment.ID = "CommentCreate";
            Comment.ListUpdated += new EventHandler(Comment_ListUpdated);

            parent.Controls.Add(Comment);

        }

        /// <summary>
        /// Same pattern as BindAddNewComment, for follow-ups, gated by AddFollowUp. BindRead calls
        /// it only for the post's author.
        /// </summary>
        private void BindAddNewFollowUp(Control parent)
        {
            if (!SecurityProvider.HasPermission(Security.SecurityProvider.Permission.AddFollowUp))
            {
                return;
            }
            FollowUp = new FollowUpControl();
            FollowUp.CRUDMode = CRUDMode.Create;
            FollowUp.PostId = PostId;
            FollowUp.articleContext = articleContext;
            FollowUp.ID = "FollowUpCreate";
            FollowUp.ListUpdated += new EventHandler(FollowUp_ListUpdated);

            parent.Controls.Add(FollowUp);

        }


        private void BindDelete()
        {

        }
        /// <summary>
        /// If the post is not found, BindCreate receives null and shows the empty Add form instead
        /// of an update form.
        /// </summary>
        private void BindUpdate()
        {
            Post post = PostsProvider.GetPost(articleContext.ArticleInfo, PostId);

            BindCreate(post);       

        }
        private void BindCreate()
        {
            BindCreate(null);
        }
        /// <summary>
        /// A null post gives the Add form: empty fields, the PostsAdd class, the add label and an
        /// Add button. A loaded post gives the Update form: prefilled fields, the PostsUpdate
        /// class, the update label, and Update and Cancel buttons.
        /// </summary>
        private void BindCreate(Post post)
        {

            string content = "";
            string title = "";

            string stringAddUpdate = "Add";
            if (post != null)
            {
                content = post.Content;
                title = post.Title;
                stringAddUpdate = "Update";
            }

            HtmlGenericControl addPostContainer = new HtmlGenericControl("div");
            addPostContainer.Attributes.Add("class", "Posts" + stringAddUpdate);


            PostAddLabel = new Label();
            if (stringAddUpdate == "Add")
            {
                PostAddLabel.Text = articleContext.ArticleInfo.PostAddLabel;
            }
            else
            {
                PostAddLabel.Text = articleContext.ArticleInfo.PostUpdateLabel;
            }
            PostAddLabel.Attributes.Add("class", "PostsAddTitle");

            TitleTextBoxLabel = new Label();
            TitleTextBoxLabel.Text = articleContext.ArticleInfo.PostTitleTextBoxLabel;
            TitleTextBoxLabel.Attributes.Add("class", "PostsAddTitleTextBoxLabel");

            TitleTextBox = new TextBox();
            TitleTextBox.ID = "Title";
            TitleTextBox.Attributes.Add("class", "PostsAddTitleTextBox");
            // On change, the title is reported to the page script UpdateAddFormValid.
            TitleTextBox.Attributes.Add("onChange", "UpdateAddFormValid('title',this.value);");
            TitleTextBox.Text = title;
            HtmlGenericControl divTitle = new HtmlGenericControl("div");
            divTitle.Attributes.Add("class", "PostsAddTitleBlock");
            divTitle.Controls.Add(TitleTextBoxLabel);
            divTitle.Controls.Add(TitleTextBox);


            ContentTextBoxLabel = new Label();
            ContentTextBoxLabel.Text = articleContext.ArticleInfo.PostContentTextBoxLabel;
            ContentTextBoxLabel.Attributes.Add("class", "PostsAddContentTextBoxLabel");

            //CuteEditor
            HtmlGenericControl divEditor = new HtmlGenericControl("div");
            divEditor.Attributes.Add("class", "PostsAddEditor");

            editor = new CuteEditor.Editor();
            editor.ID = "CuteEditor_editor";

            editor.EditorWysiwygModeCss = "";

            string sConfigFilePath;
            if (BasePostsWebPart.IncludeInSiteNote())
            {
                
                sConfigFilePath = Utils._ApplicationPath + Settings._settings.VirtualPath + "/Admin/CuteSoft_Client/CuteEditor/Configuration/AutoConfigure/Articles.config";
                // Each configured stylesheet is prefixed with a comma and the application path,
                // with %CurrentDesign% replaced by the current design. The leading comma is then
                // cut off. For example, with application path /app/, "a.css,b.css" gives
                // ",/app/a.css,/app/b.css" and then "/app/a.css,/app/b.css".
                foreach (string stylesheet in Settings._settings.HtmlEditor.Stylesheet.Split(','))
                {
                    editor.EditorWysiwygModeCss += "," + Utils._ApplicationPath + stylesheet.Replace("%CurrentDesign%", Utils.GetCurrentDesign());
                }

                if (editor.EditorWysiwygModeCss.Length > 0)
                {
                    editor.EditorWysiwygModeCss = editor.EditorWysiwygModeCss.Substring(1);
                }

            }
            else
            {
                sConfigFilePath = "/CuteSoft_Client/CuteEditor/Configuration/AutoConfigure/Articles.config";
                editor.EditorWysiwygModeCss = "/Stylesheet/stylesheet.css";

            }
            editor.ConfigurationPath = sConfigFilePath;

        
            editor.URLType = CuteEditor.URLType.Absolute;
            editor.EnableStripScriptTags = true;
            editor.Width = Unit.Percentage(100);


            //user directory
            string sUser = "Anonymous";
            try
            {
                if (!String.IsNullOrEmpty(HttpContext.Current.User.Identity.Name))
                {
                    if (BasePostsWebPart.IncludeInSiteNote())
                    {
                        MembershipUser tUser = Membership.GetUser(Utils._GetUserName(HttpContext.Current.User.Identity.Name));

                        sUser = tUser.UserName;
                    }
                    else
                    {
                        sUser = HttpContext.Current.User.Identity.Name;
                    }
                }
            }
            catch { }

            editor.Setting["security:filenamePattern"] = @"[\s\w]+$";

            // The folder is created on first use. All four galleries and the image browser point
            // to it, so a user browses the files stored under their own name.
            string sPath = Utils._ApplicationPath + "usersDirectories/" + sUser;
            if (!Directory.Exists(Utils._MapPath(sPath)))
            {
                Directory.CreateDirectory(Utils._MapPath(sPath));
            }

            editor.Setting["security:FlashGalleryPath"] = sPath;
            editor.Setting["security:ImageGalleryPath"] = sPath;
            editor.Setting["security:MediaGalleryPath"] = sPath;
            editor.Setting["security:FilesGalleryPath"] = sPath;

            editor.Setting["security:ImageBrowserPath"] = sPath;

            editor.SetSecurityMaxDocumentSize(20000);
            editor.SetSecurityMaxFlashSize(20000);
            editor.SetSecurityMaxImageSize(20000);
            editor.SetSecurityMaxMediaSize(20000);
            editor.SetSecurityMaxTemplateSize(20000);

            // Prefills the editor with the stored content when updating, or with an empty string
            // when adding.
            editor.Text = content;
            divEditor.Controls.Add(editor);


            FileUploadBoxLabel = new Label();
            FileUploadBoxLabel.Text = articleContext.ArticleInfo.PostFileUploadBoxLabel;
            FileUploadBoxLabel.Attributes.Add("class", "PostsAddFileUploadBoxLabel");

            FileUploadBox = new FileUpload();
            FileUploadBox.ID = "File";
            FileUploadBox.Attributes.Add("class", "PostsAddFileUploadBox");


            FileUploadResultLabel = new Label();
            FileUploadResultLabel.Attributes.Add("class", "PostsAddFileUploadResultLabel");


            // Clicking this posts back to FileUploadButton_Click, which saves the file to the
            // session's temporary folder and appends a marker to the editor text.
            FileUploadButton = new LinkButton();
            FileUploadButton.ID = "FileUploadButton";
            FileUploadButton.CssClass = "FileUploadButton";
            FileUploadButton.Text = articleContext.ArticleInfo.FileUploadButtonText;
            FileUploadButton.Click += new System.EventHandler(FileUploadButton_Click);

            HtmlGenericControl divFile = new HtmlGenericControl("div");
            divFile.Attributes.Add("class", "PostsAddFileBlock");
            divFile.Controls.Add(FileUploadBoxLabel);
            divFile.Controls.Add(FileUploadBox);
            divFile.Controls.Add(FileUploadButton);
            divFile.Controls.Add(FileUploadResultLabel);


            if (stringAddUpdate == "Add")
            {
                AddButton = new LinkButton();
                AddButton.ID = "Add";
                AddButton.CssClass = "AddPostButton";
                AddButton.Text = articleContext.ArticleInfo.AddPostButtonText;
                AddButton.Click += new System.EventHandler(Add_Click);
            }
            else
            {
                UpdateButton = new LinkButton();
                UpdateButton.ID = "Update";
                UpdateButton.CssClass = "AddPostButton";
                UpdateButton.Text = articleContext.ArticleInfo.UpdatePostButtonText;
                UpdateButton.Click += new System.EventHandler(Update_Click);

                CancelButton = new LinkButton();
                CancelButton.ID = "CancelUpdate";
                CancelButton.CssClass = "CancelUpdatePostButton";
                CancelButton.Text = articleContext.ArticleInfo.CancelUpdatePostButtonText;
                CancelButton.Click += new System.EventHandler(CancelUpdate_Click);
            }

            addPostContainer.Controls.Add(PostAddLabel);
            addPostContainer.Controls.Add(divTitle);
            addPostContainer.Controls.Add(divEditor);
            addPostContainer.Controls.Add(divFile);
            if (stringAddUpdate == "Add")
            {
                addPostContainer.Controls.Add(AddButton);
            }
            else
            {
                addPostContainer.Controls.Add(UpdateButton);
                // A non-breaking space keeps the Update and Cancel links apart.
                addPostContainer.Controls.Add(new LiteralControl("&nbsp;"));
                addPostContainer.Controls.Add(CancelButton);
            }
            Controls.Add(addPostContainer);

        }


        //Event Subscription
        private void SubscribeButton_Click(System.Object sender, System.EventArgs e)
        {

        }
        private void UnSubscribeButton_Click(System.Object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Nothing happens without a posted file. The file is not attached to any post yet. It
        /// waits in the session folder until Add or Update moves it.
        /// </summary>
        private void FileUploadButton_Click(System.Object sender, System.EventArgs e)
        {
            if (FileUploadBox.HasFile)
            {


                string strDirectoryPath = UploadDirectoryPath;


                string fileName = FileUploadBox.PostedFile.FileName;
                // This strips any client-side path. For example, "C:\docs\r.pdf" becomes "r.pdf".
                // With no separator, LastIndexOfAny returns -1, and the +1 keeps the whole name.
                fileName = fileName.Substring(fileName.LastIndexOfAny(new char[] { '\\', '/' }) + 1);

                try
                {
                    //verify if directory exist
                    if (!Directory.Exists(strDirectoryPath))
                    {
                       Directory.CreateDirectory(strDirectoryPath);
                        
                    }
                    //until its post is saved, an upload carries the suffix that the site never serves
                    FileUploadBox.SaveAs(strDirectoryPath + fileName + ".resx");


                    FileUploadResultLabel.Text = "File name: " + fileName + "(" + FileUploadBox.PostedFile.ContentLength + " kb)";

                    // The marker goes on a new line of the editor text, where AddPost or
                    // UpdatePost later find it and move the file.
                    editor.Text += "\n[File]" + fileName + "[/File]";
                }
                catch (Exception ex)
                {
                    // If the directory cannot be created or the file cannot be saved, the message
                    // is shown and no marker is appended, because the exception skips that line.
                    FileUploadResultLabel.Text = "ERROR: " + ex.Message.ToString();
                }

            }

        }
        private void Add_Click(System.Object sender, System.EventArgs e)
        {
            // If AddPost rethrows a user lookup failure, ListUpdated is not raised and the form is
            // not cleared.
            AddPost(TitleTextBox.Text, editor.Text);

            if (this.ListUpdated != null)
            {
                this.ListUpdated(this, new EventArgs());
            }

            //a post without title or content is not added: the form keeps what was typed
            if (TitleTextBox.Text.Trim() != "" && editor.Text.Trim() != "")
            {
                TitleTextBox.Text = "";
                editor.Text = "";
            }


        }

        /// <summary>
        /// Notification is on only when the page is a SiteNotePage and HierarchyProvider finds a
        /// page at its path with ".off.aspx" changed to ".aspx", for example /news.off.aspx to
        /// /news.aspx.
        /// </summary>
        private void Update_Click(System.Object sender, System.EventArgs e)
        {
            SiteNotePage page = Page as SiteNotePage;
            SiteNotePage pageNotify = page == null ? null : Settings._settings.HierarchyProvider.GetPageWithPath(page.SiteNotePageInfo.VirtualPath.Replace(".off.aspx",".aspx"));
                
            bool bool_notify = (pageNotify != null);


            UpdatePost(PostId, TitleTextBox.Text, editor.Text, bool_notify);

            if (this.ListUpdated != null)
            {
                this.ListUpdated(this, new EventArgs());
            }

            // The update is always followed by a redirect to the list.
            BackToList();


        }

        /// <summary>
        /// Rebuilds the absolute URL from scheme, host, port and local path, dropping the current
        /// query, then appends the list state. For example, it ends with
        /// "?Post=List&amp;sort=Title$asc&amp;rows=10&amp;index=0". Response.Redirect with one
        /// argument ends the response, so no code after the call runs in this request.
        /// </summary>
        void BackToList()
        {

            string dir = "asc";
            if (articleContext.SortDirection.Equals(SortDirection.Descending))
            {
                dir = "desc";
            }
            Uri url = Context.Request.Url;
            var str = new StringBuilder(url.Scheme);
            str.Append("://").Append(url.Host).Append(":").Append(url.Port).Append(url.LocalPath);
            str.Append("?Post=List&sort=").Append(articleContext.SortExpression).Append("$");
            str.Append(dir).Append("&rows=").Append(articleContext.PagerSize);
            str.Append("&index=").Append(articleContext.PagerIndex);
            Context.Response.Redirect(str.ToString());


        }
        /// <summary>
        /// Nothing is saved. Files uploaded during the edit stay in the session folder until a
        /// later save empties it.
        /// </summary>
        private void CancelUpdate_Click(System.Object sender, System.EventArgs e)
        {

            if (this.ListUpdated != null)
            {
                this.ListUpdated(this, new EventArgs());
            }

            BackToList();
        }


        /// <summary>
        /// A blank title or blank content keeps the stored value. A new title is trimmed, while new
        /// content is stored as typed. The post is saved before its files are moved, and files are
        /// moved only if the submitted content holds a marker.
        /// </summary>
        public void UpdatePost(Guid ID, string sTitle, string sContent, bool notify)
        {
 
            Post post = PostsProvider.GetPost(articleContext.ArticleInfo, ID);

            if (sTitle.Trim() != "")
            {
                post.Title = sTitle.Trim();
            }
            if (sContent.Trim() != "")
            {
                post.Content = sContent;
            }

            PostsProvider.Update(articleContext.ArticleInfo, post, notify);

            if (sContent.Contains("[File]"))
            {
                //Files in tmpFiles are moved now to their final location
                MoveFilesfromTMPFolder(sContent, ID.ToString());
            }

        }

        /// <summary>
        /// Nothing is stored unless both title and content are non-blank. Unlike UpdatePost, the
        /// title is stored untrimmed. The e-mail is filled only in SiteNote mode. The ID returned
        /// by the provider prefixes the names of the moved files.
        /// </summary>
        public void AddPost(string sTitle, string sContent)
        {
            if (sTitle.Trim() != "" && sContent.Trim() != "")
            {

                //Security Context
                string sUser = "Anonymous";
                string email = "";
                try
                {
                    if (!String.IsNullOrEmpty(HttpContext.Current.User.Identity.Name))
                    {
                        if (BasePostsWebPart.IncludeInSiteNote())
                        {
                            MembershipUser tUser = Membership.GetUser(Utils._GetUserName(HttpContext.Current.User.Identity.Name));

                            sUser = tUser.UserName;
                            email = tUser.Email;
                        }
                        else
                        {
                            sUser = HttpContext.Current.User.Identity.Name;
                        }
                    }
                }
                catch (Exception e)
                {
                    //the post of a signed-in user whose member is not found is not stored as Anonymous
                    Trace.WriteLine("PostControl AddPost - " + e.Message);
                    // Rethrowing skips the Add call, so no post is stored under the wrong name.
                    throw;
                }

                SiteNotePage siteNotePage = Page as SiteNotePage;
                // Same notification rule as Update_Click: the provider is told to notify only when
                // a matching hierarchy page is found.
                SiteNotePage pageNotify = siteNotePage == null ? null : Settings._settings.HierarchyProvider.GetPageWithPath(siteNotePage.SiteNotePageInfo.VirtualPath.Replace(".off.aspx",".aspx"));
                
                bool bool_notify = (pageNotify != null);
                
                
                Guid postID = PostsProvider.Add(articleContext.ArticleInfo, new Post {Title=sTitle,Content = sContent,UserName=sUser, UserEmail=email }, bool_notify);

                if (sContent.Contains("[File]"))
                {
                    //Files in tmpFiles are moved now to their final location
                    MoveFilesfromTMPFolder(sContent, postID.ToString());
                }

            }

        }

        /// <summary>
        /// Each marker's file is moved from the session folder to the article directory as
        /// postID_name. The ".resx" suffix is kept except in SiteNote mode with SecureFileAccess
        /// off. For example, post g and marker a.pdf give g_a.pdf.resx. Markers whose temporary
        /// file is absent, such as files moved by an earlier save, are skipped.
        /// </summary>
        private void MoveFilesfromTMPFolder(string sContent, string postID)
        {
            string strDirectoryPath = UploadDirectoryPath;
            string strCleanTargetDirectoryPath = articleContext.ArticleInfo.AbsoluteDirectoryPath + Path.DirectorySeparatorChar + postID + "_";

            string[] files;
            const string begin = "[File]";
            files = sContent.Replace(begin, "|").Split('|');
            foreach (var file in files)
            {
                if (file.Contains("[/File]"))
                {
                    string filename = file.Substring(0, file.IndexOf("[/File]"));
                    string upload = strDirectoryPath + filename + ".resx";

                    //a file name only: the file stays in its folders
                    if (filename == Path.GetFileName(filename) && File.Exists(upload))
                    {

                        // Move the file.
                        if (BasePostsWebPart.IncludeInSiteNote())
                        {
                            if (Settings._settings.SecureFileAccess)
                            {
                                File.Move(upload, strCleanTargetDirectoryPath + filename + ".resx");
                            }
                            else
                            {
                                File.Move(upload, strCleanTargetDirectoryPath + filename);
                            }
                        }
                        else
                        {
                            File.Move(upload, strCleanTargetDirectoryPath + filename + ".resx");
                        }

                    }
                }

            }

            //Clean this session's tmpFiles
            if (Directory.Exists(strDirectoryPath))
            {
                foreach (var tFile in Directory.GetFiles(strDirectoryPath))
                {
                    File.Delete(tFile);
                }
            }
        }

    }


}
