/*
 * Builds a posts board as an abstract web part with two modes, chosen in OnInit from the "post"
 * query string value. In list mode it adds a sortable, paged list of post summaries, a create form
 * when the user has the add permission, and a hidden list filtered by author. In detail mode it
 * adds one post read by its Guid. The shared ArticleContext carries the sort, page size and page
 * index read from the query string into the templates and child controls. Refresh binds the data
 * again in OnPreRender, so sort changes made by postback events show up. The author-filter flag
 * and its event arguments live in session, so the author view lasts across requests until the back
 * link clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Web;
using System.Web.UI.WebControls.WebParts;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using TelbeTro.SiteNOTE.Articles.Controls;
using TelbeTro.SiteNOTE.Articles.Classes;
using System.Collections.Specialized;
using System.Web.UI;
using TelbeTro.SiteNOTE.Articles.Templates;
using TelbeTro.SiteNOTE.Articles.Security;
using System.Configuration;
using TelbeTro.SiteNOTE.Articles.Provider;

namespace TelbeTro.SiteNOTE.Articles
{
    /// <summary>
    /// Subclasses must supply CreateArticleInfo. They may replace the layout, the item template,
    /// the create form and the pager text through the virtual members. Everything else (mode
    /// selection, control tree, data binding and client script) is driven from here.
    /// </summary>
    public abstract class BasePostsWebPart : WebPart
    {
        // AJAX Migration
        private const bool useAjax = false;

        /// <summary>
        /// Permission value passed to SecurityProvider.HasPermission. It decides whether the
        /// create-post control is added and whether the upload postback trigger is registered.
        /// </summary>
        private const ulong CanAddPostsPermission = 16777216UL;

        #region private vars
        /// <summary>
        /// Only assigned by CreateAjaxUpdatePanel; the control tree built in CreateControls is
        /// added to the part itself, not to this panel.
        /// </summary>
        UpdatePanel updatePanel;
        /// <summary>
        /// Main posts list. It stays null in detail mode, which is why Refresh and OnPreRender test
        /// it before use.
        /// </summary>
        ListView listView;
        /// <summary>
        /// Holds either the create form (list mode) or the read-only post (detail mode), whichever
        /// was added last; OnPreRender toggles its visibility with the author view.
        /// </summary>
        PostControl post;
        /// <summary>
        /// Its ClientID is written into the PostBack script in OnPreRender, so it must be created
        /// in CreateControls before prerender runs.
        /// </summary>
        Button reloadButton;
        /// <summary>
        /// Built once per instance in CreateControls and handed by reference to the layout
        /// templates, PostSummary, PostsListAuthor and PostControl. A sort or pager change made
        /// here is therefore seen by all of them.
        /// </summary>
        ArticleContext articleContext;
        /// <summary>
        /// Set in OnInit and read during child control creation to pick which controls are built.
        /// </summary>
        ModeViewEnum modeView;
        string postStoreFolder;
        string postStoreId;
        string dateFormat;
        string deletePostButtonText = "Delete";
        string deletePostButtonTitle = "Delete this post";
        string addPostButtonText;
        string updatePostButtonText;
        string cancelUpdatePostButtonText;
        string addCommentButtonText;
        string deleteCommentButtonText;
        string backButtonText;
        string subscribeButtonText;
        string unSubscribeButtonText;
        string fileUploadButtonText;
        string postAddLabel;
        string postUpdateLabel;
        string commentAddLabel;
        string commentsTitleLabel;
        string postTitleTextBoxLabel;
        string postContentTextBoxLabel;
        string postFileUploadBoxLabel;
        string deletePostButtonAlert;
        string deleteCommentButtonAlert;
        string postSummaryTemplate;
        string postSummaryCreationDateText;
        string postSummaryNbCommentsText;
        string postSummaryLastUpdateText;
        string postReadCreationDateText;
        string commentSummaryTemplate;
        string commentSummaryCreationDateText;
        string pagerAvailableSizesLabel;
        string pagerAvailableSizes;
        int defaultPagerSize;
        string listPostsButtonText = "Posts";
        string listPostsButtonTitle = "Show only the posts from this user";
        bool noFollowLinks = true;
        string postRemovedMessage = "The post you are looking for might have been removed";
        /// <summary>
        /// Author-filtered list. It gets data only in ViewPostsClicked, either from the summary
        /// event or from the session replay in Refresh.
        /// </summary>
        ListView listViewAuthors;
        /// <summary>
        /// Created once and hidden; only OnPreRender makes it visible, when the author view is
        /// active.
        /// </summary>
        LinkButton lbtnBack;
        #endregion
        #region constructor
        public BasePostsWebPart()
            : base()
        {
            // With view state off, this part and its children keep nothing between postbacks.
            // Sort, pager and filter state must come back each request from the query string, the
            // session and a fresh data bind.
            EnableViewState = false;
        }

        #endregion

        /// <summary>
        /// Its result seeds the ArticleContext and is passed again to PostsProvider on every fetch
        /// in Refresh and ViewPostsClicked, so it is called several times per request.
        /// </summary>
        protected abstract ArticleInfo CreateArticleInfo();

        #region Methods
        /// <summary>
        /// Permet de savoir si on doit inclure le controle dans SiteNote
        /// </summary>
        /// <returns></returns>
        public static bool IncludeInSiteNote()
        {
            // si on trouve cette clé d'appSettings on retourne true
            if (ConfigurationManager.AppSettings["websiteName"] != null)
                return true;

            // Only the presence of the websiteName key counts; an empty value still returns true.
            return false;
        }

        #endregion
        /// <summary>
        /// Permet de savoir si on est en mode liste des posts ou en mode liste d'un post particulier
        /// </summary>
        private void SetModeView()
        {
            // Defaults to the list. Missing, empty or "list" (any case) keeps it; any other value
            // switches to detail, even one that is not a Guid. In that case CreateControls adds no
            // post, only the reload button and back link.
            modeView = ModeViewEnum.PostsList;
            var post = Context.Request.QueryString["post"];
            if (!String.IsNullOrEmpty(post))
            {
                if (!post.Equals("list", StringComparison.InvariantCultureIgnoreCase))
                {
                    // si on a une variable post différente de 'list' dans la querystring, on affiche un post particulier
                    modeView = ModeViewEnum.PostDetail;
                }
            }
        }
        /// <summary>
        /// Builds a Conditional update panel and adds it to the part. In list mode, with add
        /// permission, it registers a full postback trigger for the control ID FileUploadButton so
        /// the multipart upload leaves the asynchronous request path.
        /// </summary>
        private void CreateAjaxUpdatePanel()
        {
            // The following sets up the AJAX framework that provides a flicker free asynchronous transaction that replaces
            // JavaScript postbacks used in earlier versions.
            updatePanel = new UpdatePanel();
            updatePanel.ID = "UpdatePanelPost";
            // Conditional mode refreshes the panel only when one of its triggers fires or Update
            // is called, not on every asynchronous postback.
            updatePanel.UpdateMode = UpdatePanelUpdateMode.Conditional;
            Controls.Add(updatePanel);

            if (modeView == ModeViewEnum.PostsList && SecurityProvider.HasPermission(CanAddPostsPermission))
            {
                PostBackTrigger t = new PostBackTrigger();
                // FileUploadButton will cause a postback not handled by AJAX since multipart form posts can't be handled by Atlas.
                t.ControlID = "FileUploadButton";
                updatePanel.Triggers.Add(t);
            }
        }
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The mode must be known before CreateChildControls runs, since CreateControls
            // branches on modeView.
            SetModeView();
        }
        //Called when the web part needs to create its UI controls. Note that the control hierarchy will not be created until this is called.
        private void CreateControls()
        {
            // Every child is added straight to the web part, so the order of the Add calls below
            // is the render order.
            Control parent = this;
            NameValueCollection urlParams = Context.Request.QueryString;

            // The context and its query-string state are set up only once per instance; a second
            // call keeps the existing context and does not read sort, rows or index again.
            if (articleContext == null)
            {
                // used to pass parameters between components
                articleContext = new ArticleContext(CreateArticleInfo());

                #region restaura criterio de ordenamento na querystring
                // sorting id in the querystring
                string sorting = urlParams["sort"];
                if (!String.IsNullOrEmpty(sorting))
                {
                    // Expected format is Field$direction. For example, sort=Title$asc gives
                    // SortExpression Title and Ascending; Title$up gives Descending, since
                    // anything but "asc" counts as descending; a lone Title leaves the direction
                    // unchanged.
                    string[] tabStr = sorting.Split('$');
                    // only a property of the posts sorts them
                    if (typeof(Post).GetProperty(tabStr[0]) != null)
                        articleContext.SortExpression = tabStr[0];
                    if (tabStr.Length > 1)
                        articleContext.SortDirection = tabStr[1] == "asc" ? SortDirection.Ascending : SortDirection.Descending;
                }

                // pager size
                string rows = urlParams["rows"];
                // A failed parse leaves zero, which is skipped. A positive value is kept only if
                // its string form is one of ArticleInfo.PagerAvailableSizes. With sizes 5, 10 and
                // 20, rows=20 sets PagerSize to 20 while rows=15 keeps the default; rows=020
                // parses to 20 and also matches.
                if (!String.IsNullOrEmpty(rows))
                {
                    int iRows = 0;
                    int.TryParse(rows, out iRows);
                    if (iRows > 0)
                    {
                        // testa se é uma opção válida, se não deixa o default
                        bool validRows = false;
                        foreach (string availableSize in articleContext.ArticleInfo.PagerAvailableSizes)
                        {
                            if (availableSize == iRows.ToString())
                                validRows = true;
                        }
                        if (validRows)
                            articleContext.PagerSize = iRows;
                    }
                }

                // pager position
                string index = urlParams["index"];
                // Only a positive integer updates PagerIndex; zero, negative or non-numeric values
                // leave the context's own value.
                if (!String.IsNullOrEmpty(index))
                {
                    int iIndex = 0;
                    int.TryParse(index, out iIndex);
                    if (iIndex > 0)
                    {
                        articleContext.PagerIndex = iIndex;
                    }
                }
                #endregion
            }

            // List mode adds, in order, the posts list, the create form if permitted, then the
            // author list; BindListView then does a first data bind, before any postback events
            // have run.
            if (modeView == ModeViewEnum.PostsList)
            {
                BindPostsList(parent);
                BindPostsByAuthorList(parent);
                BindListView();
            }
            else
            {
                // Detail mode only binds when the value parses as a Guid; otherwise nothing is
                // shown for the post.
                if (!String.IsNullOrEmpty(urlParams["post"]))
                {
                    var id = urlParams["post"];
                    Guid postId;
                    if (Guid.TryParse(id, out postId))
                        BindPost(parent, postId);
                }
            }

            HtmlGenericControl reloadDiv = new HtmlGenericControl("div");
            reloadDiv.Attributes.Add("class", "PostsReload");

            // Added in both modes. Its click handler does nothing; the postback it causes reruns
            // the page lifecycle and the rebind in OnPreRender.
            reloadButton = new Button();
            reloadButton.ID = "Reload";
            reloadButton.Text = "Reload Posts";
            reloadButton.Click += new EventHandler(reload_Click);
            // Reload button used only to refresh the page when using AJAX Updatepanel
            reloadDiv.Controls.Add(reloadButton);
            parent.Controls.Add(reloadDiv);

            // Guarded so a repeated CreateControls call on the same instance does not add a second
            // back link.
            if (lbtnBack == null)
            {
                lbtnBack = new LinkButton();
                lbtnBack.Text = "Back To Previous List";
                lbtnBack.Visible = false;
                lbtnBack.Click += lbtnBack_Click;
                parent.Controls.Add(lbtnBack);
            }
        }
        private void BindPostsByAuthorList(Control parent)
        {
            // Uses the same layout factory as the main list, so an overridden CreateLayout changes
            // both lists; no data is bound here.
            listViewAuthors = new ListView();
            listViewAuthors.ID = "AuthorsList";

            // use the standard template for the layout                     
            listViewAuthors.LayoutTemplate = CreateLayout(articleContext);
            PostsListAuthor pAuthors = new PostsListAuthor(ListItemType.Item);
            // Sharing the context lets the author list use the same sort and pager state as the
            // main list.
            pAuthors.articleContext = this.articleContext;

            listViewAuthors.ItemTemplate = pAuthors;
            // On ajoute le control au control parent
            parent.Controls.Add(listViewAuthors);
        }
        #region Properties
        /// <summary>
        /// Gets / sets the local storage path
        /// </summary>
        ///
        public string PostStoreFolder
        {
            get
            {
                if (String.IsNullOrEmpty(postStoreFolder))
                {
                    // Derived from the request path, then cached for the instance. For example
                    // /site/news.aspx becomes /site/news/Persist before MapPath; the ".off" text
                    // is removed after the ".aspx" replace. It needs HttpContext.Current, so it
                    // can only be read during a request.
                    postStoreFolder = HttpContext.Current.Server.MapPath(HttpContext.Current.Request.Url.LocalPath.Replace(".aspx", "/Persist").Replace(".off", ""));
                }

                return postStoreFolder;
            }
            set
            {
                postStoreFolder = value;
            }
        }

        /// <summary>
        /// Gets / sets the store identifier
        /// </summary>
        ///

        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string PostStoreID
        {
            get
            {
                if (String.IsNullOrEmpty(postStoreId))
                {
                    // An empty or null stored value falls back to Article1 on read, so setting an
                    // empty ID restores the default.
                    postStoreId = "Article1";
                }

                return postStoreId;
            }
            set
            {
                postStoreId = value;
            }
        }

        /// <summary>
        /// Gets / sets the datetime format
        /// </summary>
        ///

        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string DateFormat
        {
            get
            {
                if (String.IsNullOrEmpty(dateFormat))
                {
                    // Like the other label getters, an empty value is replaced by the default and
                    // written back to the field, so an empty string cannot be kept as a setting.
                    dateFormat = "dd/MM/yy HH:mm";
                }

                return dateFormat;
            }
            set
            {
                dateFormat = value;
            }
        }

        /// <summary>
        /// Gets / sets the back button label
        /// </summary>
        /// 
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string BackButtonText
        {
            get
            {
                if (String.IsNullOrEmpty(backButtonText))
                {
                    backButtonText = "Back to list";
                }

                return backButtonText;
            }
            set
            {
                backButtonText = value;
            }
        }

        /// <summary>
        /// Gets / sets the add post button label
        /// </summary>
        ///
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string AddPostButtonText
        {
            get
            {
                if (String.IsNullOrEmpty(addPostButtonText))
                {
                    addPostButtonText = "Add";
                }

                return addPostButtonText;
            }
            set
            {
                addPostButtonText = value;
            }
        }



        /// <summary>
        /// Gets / sets the update post button label
        /// </summary>

        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string UpdatePostButtonText
        {
            get
            {
                if (String.IsNullOrEmpty(updatePostButtonText))
                {
                    updatePostButtonText = "Update";
                }

                return updatePostButtonText;
            }
            set
            {
                updatePostButtonText = value;
            }
        }

        /// <summary>
        /// Gets / sets the cancel update post button label
        /// </summary>

        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string CancelUpdatePostButtonText
        {
            get
            {
                if (String.IsNullOrEmpty(cancelUpdatePostButtonText))
                {
                    cancelUpdatePostButtonText = "Cancel";
                }

                return cancelUpdatePostButtonText;
            }
            set
            {
                cancelUpdatePostButtonText = value;
            }
        }
        /// <summary>
        /// Gets / sets the add comment button label
        /// </summary>
        ///
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string AddCommentButtonText
        {
            get
            {
                if (String.IsNullOrEmpty(addCommentButtonText))
                {
                    addCommentButtonText = "Add";
                }

                return addCommentButtonText;
            }
            set
            {
                addCommentButtonText = value;
            }
        }

        /// <summary>
        /// Gets / sets the delete post button label
        /// </summary>
        /// 

        [WebDisplayName("Delete button text"), Personalizable(PersonalizationScope.Shared, true), WebBrowsable]
        public string DeletePostButtonText
        {
            get
            {
                // Unlike most labels, there is no fallback here; the field starts as Delete, but a
                // personalized empty value stays empty.
                return deletePostButtonText;
            }
            set
            {
                deletePostButtonText = value;
            }
        }
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        [WebDisplayName("Delete button tooltip")]
        public string DeletePostButtonTooltip
        {
            get
            {
                // Backed by deletePostButtonTitle; the property name and field name differ.
                return deletePostButtonTitle;
            }
            set
            {
                deletePostButtonTitle = value;
            }
        }

        /// <summary>
        /// Gets / sets the delete comment button label
        /// </summary>
        /// 
        [Personalizable(PersonalizationScope.Shared, true), WebBrowsable]
        public string DeleteCommentButtonText
        {
            get
            {
                if (String.IsNullOrEmpty(deleteCommentButtonText))
                {
                    deleteCommentButtonText = "Delete";
                }

                return deleteCommentButtonText;
            }
            set
            {
                deleteCommentButtonText = value;
            }
        }

        /// <summary>
        /// Gets / sets the subscribe button label
        /// </summary>
        /// 
        public string SubscribeButtonText
        {
            get
            {
                if (String.IsNullOrEmpty(subscribeButtonText))
                {
                    subscribeButtonText = "Subscribe";
                }

                return subscribeButtonText;
            }
            set
            {
                subscribeButtonText = value;
            }
        }
        /// <summary>
        /// Gets / sets the unsubscribe button label
        /// </summary>
        /// 
        public string UnSubscribeButtonText
        {
            get
            {
                if (String.IsNullOrEmpty(unSubscribeButtonText))
                {
                    unSubscribeButtonText = "Unsubscribe";
                }

                return unSubscribeButtonText;
            }
            set
            {
                unSubscribeButtonText = value;
            }
        }

        /// <summary>
        /// Gets / sets the PostAddLabel label
        /// </summary>        
        /// 
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string PostAddLabel
        {
            get
            {
                if (String.IsNullOrEmpty(postAddLabel))
                {
                    postAddLabel = "Add new post";
                }

                return postAddLabel;
            }
            set
            {
                postAddLabel = value;
            }
        }

        /// <summary>
        /// Gets / sets the PostUpdateLabel label
        /// </summary>        
        /// 
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string PostUpdateLabel
        {
            get
            {
                if (String.IsNullOrEmpty(postUpdateLabel))
                {
                    postUpdateLabel = "Update post";
                }

                return postUpdateLabel;
            }
            set
            {
                postUpdateLabel = value;
            }
        }

        /// <summary>
        /// Gets / sets the CommentAddLabel label
        /// </summary>        
        /// 
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string CommentAddLabel
        {
            get
            {
                if (String.IsNullOrEmpty(commentAddLabel))
                {
                    commentAddLabel = "Add new comment: ";
                }

                return commentAddLabel;
            }
            set
            {
                commentAddLabel = value;
            }
        }

        /// <summary>
        /// Gets / sets the FileUploadButtonText label
        /// </summary>
        /// 
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string FileUploadButtonText
        {
            get
            {
                if (String.IsNullOrEmpty(fileUploadButtonText))
                {
                    fileUploadButtonText = "Upload file";
                }

                return fileUploadButtonText;
            }
            set
            {
                fileUploadButtonText = value;
            }
        }

        /// <summary>
        /// Gets / sets the CommentsTitleLabel label
        /// </summary>
        ///
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string CommentsTitleLabel
        {
            get
            {
                if (String.IsNullOrEmpty(commentsTitleLabel))
                {
                    commentsTitleLabel = "Comments";
                }

                return commentsTitleLabel;
            }
            set
            {
                commentsTitleLabel = value;
            }
        }

        /// <summary>
        /// Gets / sets the PostTitleTextBoxLabel label
        /// </summary>
        ///

        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string PostTitleTextBoxLabel
        {
            get
            {
                if (String.IsNullOrEmpty(postTitleTextBoxLabel))
                {
                    postTitleTextBoxLabel = "Title:";
                }

                return postTitleTextBoxLabel;
            }
            set
            {
                postTitleTextBoxLabel = value;
            }
        }

        /// <summary>
        /// Gets / sets the PostContentTextBoxLabel label
        /// </summary>
        /// 

        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string PostContentTextBoxLabel
        {
            get
            {
                if (String.IsNullOrEmpty(postContentTextBoxLabel))
                {
                    postContentTextBoxLabel = "Content:";
                }

                return postContentTextBoxLabel;
            }
            set
            {
                postContentTextBoxLabel = value;
            }
        }

        ///<summary>
        /// Gets / sets the PostFileUploadBoxLabel label
        /// </summary>
        /// 
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string PostFileUploadBoxLabel
        {
            get
            {
                if (String.IsNullOrEmpty(postFileUploadBoxLabel))
                {
                    postFileUploadBoxLabel = "Attachment:";
                }

                return postFileUploadBoxLabel;
            }
            set
            {
                postFileUploadBoxLabel = value;
            }
        }

        /// <summary>
        /// Gets / sets the DeletePostButtonAlert label
        /// </summary>
        ///
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string DeletePostButtonAlert
        {
            get
            {
                if (String.IsNullOrEmpty(deletePostButtonAlert))
                {
                    deletePostButtonAlert = "Delete Post - Are you Sure ?";
                }

                return deletePostButtonAlert;
            }
            set
            {
                deletePostButtonAlert = value;
            }
        }

        /// <summary>
        /// Gets / sets the DeleteCommentButtonAlert label
        /// </summary>
        ///
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string DeleteCommentButtonAlert
        {
            get
            {
                if (String.IsNullOrEmpty(deleteCommentButtonAlert))
                {
                    deleteCommentButtonAlert = "Delete Comment - Are you Sure ?";
                }

                return deleteCommentButtonAlert;
            }
            set
            {
                deleteCommentButtonAlert = value;
            }
        }
        /// <summary>
        /// Gets / sets the Post Summary Template
        /// </summary>
        /// 
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string PostSummaryTemplate
        {
            get
            {
                if (String.IsNullOrEmpty(postSummaryTemplate))
                {
                    postSummaryTemplate = "";
                }

                return postSummaryTemplate;
            }
            set
            {
                postSummaryTemplate = value;
            }
        }
        /// <summary>
        /// Gets / sets the PostSummaryNbComments label
        /// </summary>        
        /// 
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string PostSummaryNbCommentsText
        {
            get
            {
                if (String.IsNullOrEmpty(postSummaryNbCommentsText))
                {
                    postSummaryNbCommentsText = "%nbComments% comment(s)";
                }

                return postSummaryNbCommentsText;
            }
            set
            {
                postSummaryNbCommentsText = value;
            }
        }


        /// <summary>
        /// Gets / sets the PostSummaryCreationDateText label
        /// </summary>        
        /// 
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string PostSummaryCreationDateText
        {
            get
            {
                if (String.IsNullOrEmpty(postSummaryCreationDateText))
                {
                    postSummaryCreationDateText = "%creationDate%";
                }

                return postSummaryCreationDateText;
            }
            set
            {
                postSummaryCreationDateText = value;
            }
        }

        /// <summary>
        /// Gets / sets the PostSummaryLastUpdateText label
        /// </summary>        
        /// 
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string PostSummaryLastUpdateText
        {
            get
            {
                if (String.IsNullOrEmpty(postSummaryLastUpdateText))
                {
                    postSummaryLastUpdateText = "Last update: %lastUpdate%";
                }

                return postSummaryLastUpdateText;
            }
            set
            {
                postSummaryLastUpdateText = value;
            }
        }
        /// <summary>
        /// Gets / sets the PostReadCreationDateText label
        /// </summary>        
        /// 
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string PostReadCreationDateText
        {
            get
            {
                if (String.IsNullOrEmpty(postReadCreationDateText))
                {
                    postReadCreationDateText = "Created on %creationDate%";
                }

                return postReadCreationDateText;
            }
            set
            {
                postReadCreationDateText = value;
            }
        }
        /// <summary>
        /// Gets / sets the Comment Summary Template
        /// </summary>        
        /// 
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string CommentSummaryTemplate
        {
            get
            {
                if (String.IsNullOrEmpty(commentSummaryTemplate))
                {
                    commentSummaryTemplate = "";
                    // The template mixes HTML with tokens in percent signs: creationDate, content
                    // and userInfos.
                    commentSummaryTemplate = "<b>%creationDate%</b><br/>%content% <br/><label class=\"commentSummaryCreatedByClass\">By %userInfos%</label><br/>";
                }

                return commentSummaryTemplate;
            }
            set
            {
                commentSummaryTemplate = value;
            }
        }

        /// <summary>
        /// Gets / sets the Pager text
        /// </summary>        
        /// 
        [WebDisplayName("Pager text"), Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public virtual string PagerText
        {
            get
            {
                if (String.IsNullOrEmpty(pagerAvailableSizesLabel))
                {
                    pagerAvailableSizesLabel = "rows per page";
                }

                return pagerAvailableSizesLabel;
            }
            set
            {
                pagerAvailableSizesLabel = value;
            }
        }

        /// <summary>
        /// Gets / sets the Pager AvailableSizes
        /// </summary>        
        /// 
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string PagerAvailableSizes
        {
            get
            {
                if (String.IsNullOrEmpty(pagerAvailableSizes))
                {
                    // Semicolon-separated list of page sizes; a personalized empty value reverts
                    // to this default on read.
                    pagerAvailableSizes = "5;10;20";
                }

                return pagerAvailableSizes;
            }
            set
            {
                pagerAvailableSizes = value;
            }
        }

        /// <summary>
        /// Gets / sets the default pager size
        /// </summary>        
        /// 
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public int DefaultPagerSize
        {
            get
            {
                // Zero counts as unset and becomes 10, so zero can never be stored; a negative
                // value passes through unchanged.
                if (defaultPagerSize == 0)
                {
                    defaultPagerSize = 10;
                }

                return defaultPagerSize;
            }
            set
            {
                defaultPagerSize = value;
            }
        }

        /// <summary>
        /// Gets / sets the Comment summary creation date label
        /// </summary>        
        /// 
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string CommentSummaryCreationDateText
        {
            get
            {
                if (String.IsNullOrEmpty(commentSummaryCreationDateText))
                {
                    commentSummaryCreationDateText = "%creationDate%";
                }

                return commentSummaryCreationDateText;
            }
            set
            {
                commentSummaryCreationDateText = value;
            }
        }


        [WebDisplayName("Posts button text"), WebBrowsable, Personalizable(PersonalizationScope.Shared, true)]
        public string ListPostsButtonText
        {
            get
            {
                return listPostsButtonText;
            }
            set
            {
                listPostsButtonText = value;
            }
        }

        [WebDisplayName("Posts button title"), WebBrowsable, Personalizable(PersonalizationScope.Shared)]
        public string ListPostsButtonTitle
        {
            get
            {
                return listPostsButtonTitle;
            }
            set
            {
                listPostsButtonTitle = value;
            }
        }

        /// <summary>
        /// DisplayName: Exclude indexing links by search engines
        /// </summary>
        [WebDisplayName("Exclude indexing links by search engines"), WebBrowsable, Personalizable(PersonalizationScope.Shared)]
        public bool NoFollowLinks
        {
            get
            {
                // Defaults to true through the field initializer, since the getter has no
                // fallback.
                return noFollowLinks;
            }
            set
            {
                noFollowLinks = value;
            }
        }

        [WebDisplayName("Post removed message"), WebBrowsable, Personalizable(PersonalizationScope.Shared)]
        public string PostRemovedMessage
        {
            get
            {
                return postRemovedMessage;
            }
            set
            {
                postRemovedMessage = value;
            }
        }
        #endregion
        #region Controls templates

        /// <summary>
        /// Creates the child controls
        /// </summary>
        protected override void CreateChildControls()
        {
            // The base call runs first; CreateControls then adds the whole tree, using the mode
            // fixed in OnInit.
            base.CreateChildControls();
            CreateControls();
        }

        /// <summary>
        /// Ajout le control ListView au parent
        /// </summary>
        /// <param name="parent">Control parent</param>
        private void BindPostsList(Control parent)
        {
            listView = new ListView();
            listView.ID = "PostsList";

            // use the standard template for the layout                     
            listView.LayoutTemplate = CreateLayout(articleContext);

            // The virtual factory lets a subclass swap the summary template. The handlers and the
            // context are attached before it is assigned as the item template.
            PostSummary postSummary = CreateListItemTemplate();

            // On ajoute le handler pour la mise à jour du ListView
            postSummary.ListUpdated += PostsListUpdated;
            // A summary can switch the part to the author view; the handler stores that choice in
            // session.
            postSummary.ViewPostsClicked += ViewPostsClicked;
            postSummary.ArticleContext = this.articleContext;

            listView.ItemTemplate = postSummary;

            // The handler only updates the context; the actual reordering happens when OnPreRender
            // calls Refresh.
            listView.Sorting += new EventHandler<ListViewSortEventArgs>(ListViewSorting);

            // On ajoute le control au control parent
            parent.Controls.Add(listView);
            AddCreatePostControl(parent);

        }

        /// <summary>
        /// Called once per list, so each ListView gets its own layout instance bound to the same
        /// context.
        /// </summary>
        protected virtual LayoutTemplate CreateLayout(ArticleContext context)
        {
            return new PostLayout(context);
        }

        protected virtual PostSummary CreateListItemTemplate()
        {
            return new PostSummary();
        }

        protected virtual void AddCreatePostControl(Control parent)
        {
            // Without the permission no create control is added, and post stays null in list mode.
            if (SecurityProvider.HasPermission(CanAddPostsPermission))
            {
                // si on a les droits, on affiche le control "PostControl" avec l'attribut CRUDMode = Create
                post = new PostControl();
                post.CRUDMode = CRUDMode.Create;
                post.ID = "PostCreate";
                post.articleContext = this.articleContext;
                // on subscribe à l'événement "ListUpdated" du control, pour pouvoir rafraichir la liste des posts
                post.ListUpdated += Post_ListUpdated;

                // On ajoute le control au control parent
                parent.Controls.Add(post);
            }
        }

        /// <summary>
        /// Handler déclenché lors du changement d'ordre d'affichage des posts
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewSorting(object sender, ListViewSortEventArgs e)
        {
            string sortExpression = e.SortExpression;
            SortDirection direction = e.SortDirection;
            // A combined expression overrides the event's direction. For example, "Title desc"
            // gives Title with Descending. "Title" alone, or a second word other than asc or desc,
            // keeps e.SortDirection.
            if (sortExpression.Contains(' '))
            {
                string[] tabStr = sortExpression.Split(' ');
                sortExpression = tabStr[0];
                if (tabStr[1].ToLower() == "asc")
                    direction = SortDirection.Ascending;
                if (tabStr[1].ToLower() == "desc")
                    direction = SortDirection.Descending;
            }

            // Writing to the shared context is enough, because the templates and Refresh read the
            // sort from it.
            articleContext.SortExpression = sortExpression;
            articleContext.SortDirection = direction;
        }

        /// <summary>
        /// Handler déclenché lors de Post est ajouté ou mis à jour
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> 
        private void PostsListUpdated(object sender, EventArgs e)
        {
            // Called when a summary reports an added or changed post, so the list is queried and
            // bound again.
            Refresh();
        }

        /// <summary>
        /// Handler déclenché lors de Post est ajouté ou mis à jour
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Post_ListUpdated(object sender, EventArgs e)
        {
            // Same refresh for the create form's ListUpdated event.
            Refresh();
        }

        /// <summary>
        /// Lie la liste des posts au ListView.
        /// </summary>
        private void BindListView()
        {
            // First bind during control creation; OnPreRender binds again after events have run.
            Refresh();
        }

        private void Refresh()
        {
            // Null in detail mode, so only list mode queries posts. Each call goes back to
            // PostsProvider, and several events in one request can each trigger a full query.
            if (listView != null)
            {
                var sortDirection = "asc";
                if (articleContext.SortDirection.Equals(SortDirection.Descending))
                    sortDirection = "desc";
                // Stuck posts always come first. With SortExpression CreationDate and Descending,
                // the dynamic order string is "StickOrder desc, CreationDate desc". ToArray runs
                // the query before binding.
                var item = TelbeTro.SiteNOTE.Articles.Provider.PostsProvider.GetPosts(CreateArticleInfo())
                    .OrderBy(String.Concat("StickOrder", " desc, ", articleContext.SortExpression, " ", sortDirection)).ToArray();
                listView.DataSource = item;
                listView.DataBind();
            }

            if (Page != null)
            {
                // When the author view is active, the stored event arguments are replayed so the
                // author list gets data again on each request.
                if (ShowOnlyAuthorPosts)
                {
                    var args = Page.Session["ViewPostsClickedEventArgs"] as ViewPostsClickedEventArgs;
                    if (args != null)
                    {
                        ViewPostsClicked(this, args);
                    }
                }
            }
        }

        private void ViewPostsClicked(object sender, ViewPostsClickedEventArgs e)
        {
            // The flag and arguments are put in session so later Refresh calls can rebuild the
            // author list without the original event.
            ShowOnlyAuthorPosts = true;
            Page.Session["ViewPostsClickedEventArgs"] = e;
            if (listViewAuthors != null)
            {
                var sortDirection = "asc";
                if (articleContext.SortDirection.Equals(SortDirection.Descending))
                    sortDirection = "desc";
                // The author name is trimmed before lookup, and the same StickOrder-first ordering
                // as the main list is used.
                var item = TelbeTro.SiteNOTE.Articles.Provider.PostsProvider.GetPostsByAuthor(CreateArticleInfo(), e.UserName.Trim())
                    .OrderBy(String.Concat("StickOrder", " desc, ", articleContext.SortExpression, " ", sortDirection)).ToArray();
                listViewAuthors.DataSource = item;
                listViewAuthors.DataBind();
            }
        }

        void lbtnBack_Click(object sender, EventArgs e)
        {
            // Only the flag is cleared. The stored arguments remain in session but are ignored,
            // because Refresh only replays them while the flag is true.
            ShowOnlyAuthorPosts = false;
        }

        /// <summary>
        /// Ajoute le control PostControl au parent
        /// </summary>
        /// <param name="parent">Control parent</param>
        private void BindPost(Control parent, Guid postId)
        {
            // Read-mode control for the requested post; it shares the context, so date formats and
            // labels come from the same ArticleInfo.
            post = new PostControl();
            post.CRUDMode = CRUDMode.Read;
            post.ID = "PostRead";
            post.PostId = postId;
            post.articleContext = articleContext;
            // On ajoute le control au control parent
            parent.Controls.Add(post);
        }

        /// <summary>
        /// Handler activé lors du click du bouton "UpdatePost"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdatePost_Click(object sender, EventArgs e)
        {
            Guid PostId = new Guid(((LinkButton)sender).CommandArgument);
            Control updateControl = FindControl("PostUpdate");
            updateControl.Visible = true;
            // reinit le sort et on scroll vers l'élément actuel
            Refresh();
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Rebinding here runs after postback events such as Sorting, so the output reflects
            // the latest sort and any added post.
            base.OnPreRender(e);
            // pour que les tris, etc, soient à jour
            Refresh();


            if (Page != null)
            {
                // Author view hides the main list and the post control, and shows the author list
                // and back link; the normal view does the reverse.
                if (ShowOnlyAuthorPosts)
                {
                    if (listView != null) listView.Visible = false;
                    if (post != null) post.Visible = false;
                    if (listViewAuthors != null) listViewAuthors.Visible = true;
                    if (lbtnBack != null) lbtnBack.Visible = true;
                }
                else
                {
                    if (listView != null) listView.Visible = true;
                    if (post != null) post.Visible = true;
                    if (listViewAuthors != null) listViewAuthors.Visible = false;
                    if (lbtnBack != null) lbtnBack.Visible = false;
                }
            }

            // Registered once per page under PostBackCommand, so with several such parts on a
            // page, PostBack clicks the reload button of the part that registered first.
            if (!Page.ClientScript.IsClientScriptBlockRegistered("PostBackCommand"))
            {
                var script = "<script language=\"javascript\">\n";
                script += "function ChangeAnchor(anchor) {\n";
                script += "var url = location.href;\n";
                script += "if (url.indexOf(\"?\")>0) url = url.substring(0,url.indexOf(\"?\"));\n";
                // ChangeAnchor swaps the query string and turns semicolons into ampersands. For
                // example, sort=Title$asc;rows=10 becomes ?sort=Title$asc&rows=10, which is the
                // format CreateControls parses.
                script += "url = url + '?' + anchor.replace(new RegExp(\"(;)\", \"g\"),\"&\");\n";
                script += "location.replace(url);\n";
                script += "}\n";
                // ChangeAnchorAJAX sets the URL fragment and, unless a second argument is passed,
                // posts back through the reload button.
                script += "function ChangeAnchorAJAX(anchor, postback) {\n";
                script += "var url = location.href;\n";
                script += "var pos = url.indexOf('#');\n";
                script += "if (pos != -1) \n";
                script += "{\n";
                script += "url = url.substr(0, pos);\n";
                script += "}\n";
                script += "location.href = url+ '#' + anchor;\n";
                script += "if (postback == undefined) PostBack();\n";
                script += "}\n";
                script += "function PostBack() {\n";
                script += "document.all['" + reloadButton.ClientID + "'].click();\n";
                script += "}\n";
                script += "</script>";
                // The block is skipped entirely if another block keyed TreeParameters is already
                // on the page.
                if (!Page.ClientScript.IsClientScriptBlockRegistered("TreeParameters"))
                    Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "PostBackCommand", script);
            }
            if (!Page.ClientScript.IsClientScriptBlockRegistered("Articles_AddCommand"))
            {
                var script = "<script language=\"javascript\">\n";

                // Page-level state for the add form: UpdateAddFormValid stores the title and
                // content values and marks the form valid only when both are non-empty.
                script += "var AddFormValid = false;\n";
                script += "var AddFormTitle = '';\n";
                script += "var AddFormContent = '';\n";

                // Reading the flag resets it and both values, so each check consumes the result,
                // and the fields must be reported again before the next one passes.
                script += "function getAddFormValid() {\n";
                script += " var tmp = AddFormValid;";
                script += " AddFormValid = false;";
                script += " AddFormTitle = '';";
                script += " AddFormContent = '';";
                script += " return tmp;";
                script += " }\n";

                script += "function UpdateAddFormValid(ctlName, ctlVal) {\n";
                script += " if (ctlName == 'title') \n";
                script += "  AddFormTitle = ctlVal;\n";
                script += " if (ctlName == 'content') \n";
                script += "  AddFormContent = ctlVal;\n";
                script += " if (AddFormTitle != '' && AddFormContent != '') \n";
                script += "  {\n";
                script += "  AddFormValid=true;\n";
                script += "  }\n";
                script += " else\n";
                script += "  {\n";
                script += "  AddFormValid=false;\n";
                script += "  }\n";
                script += " }\n";

                script += "</script>";
                Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "Articles_AddCommand", script);
            }
        }


        /// <summary>
        /// Empty on purpose for this design: the postback alone triggers the rebind in OnPreRender.
        /// </summary>
        private void reload_Click(object sender, EventArgs e)
        {

        }

        private bool ShowOnlyAuthorPosts
        {
            get
            {
                // Missing key reads as false. The key is a constant, so every instance of this
                // part in the same session shares one flag, across pages too. Page must be
                // non-null when this is read.
                return (bool)(Page.Session["ShowOnlyAuthor"] ?? false);
            }
            set
            {
                Page.Session["ShowOnlyAuthor"] = value;
            }
        }
        #endregion

    }
}
