/*
 * Collects the settings of one articles web part into a single object that its controls and
 * templates read. The constructor copies most values straight from the part and splits the
 * page-size list into an array. It then turns the pager on and sets fixed English texts for
 * sorting, sticking and follow-ups, which the part does not supply. Every property has a public
 * setter, so any value can be changed after construction.
 */
namespace TelbeTro.SiteNOTE.Articles.Classes
{
    /// <summary>
    /// The settings of one articles web part, passed to its controls and templates.
    /// </summary>
    public class ArticleInfo
    {
        /// <summary>
        /// The part must not be null: the first property read would throw NullReferenceException.
        /// </summary>
        public ArticleInfo(BasePostsWebPart part)
        {
            // The stores build their file names from Id and AbsoluteDirectoryPath, so two parts
            // with the same Id and folder read and write the same posts, comments and follow-ups.
            Id = part.PostStoreID;
            AbsoluteDirectoryPath = part.PostStoreFolder;
            DateFormat = part.DateFormat;
            BackButtonText = part.BackButtonText;
            AddPostButtonText = part.AddPostButtonText;
            UpdatePostButtonText = part.UpdatePostButtonText;
            CancelUpdatePostButtonText = part.CancelUpdatePostButtonText;
            AddCommentButtonText = part.AddCommentButtonText;
            DeletePostButtonText = part.DeletePostButtonText;
            DeletePostButtonTooltip = part.DeletePostButtonTooltip;
            DeleteCommentButtonText = part.DeleteCommentButtonText;
            SubscribeButtonText = part.SubscribeButtonText;
            UnSubscribeButtonText = part.UnSubscribeButtonText;
            PostAddLabel = part.PostAddLabel;
            PostUpdateLabel = part.PostUpdateLabel;
            CommentAddLabel = part.CommentAddLabel;
            FileUploadButtonText = part.FileUploadButtonText;
            CommentsTitleLabel = part.CommentsTitleLabel;
            PostTitleTextBoxLabel = part.PostTitleTextBoxLabel;
            PostContentTextBoxLabel = part.PostContentTextBoxLabel;
            PostFileUploadBoxLabel = part.PostFileUploadBoxLabel;
            DeletePostButtonAlert = part.DeletePostButtonAlert;
            DeleteCommentButtonAlert = part.DeleteCommentButtonAlert;
            PostSummaryTemplate = part.PostSummaryTemplate;
            PostSummaryNbCommentsText = part.PostSummaryNbCommentsText;
            PostSummaryCreationDateText = part.PostSummaryCreationDateText;
            PostSummaryLastUpdateText = part.PostSummaryLastUpdateText;
            PostReadCreationDateText = part.PostReadCreationDateText;
            CommentSummaryTemplate = part.CommentSummaryTemplate;
            CommentSummaryCreationDateText = part.CommentSummaryCreationDateText;
            // The part's PagerText is what becomes PagerAvailableSizesLabel.
            PagerAvailableSizesLabel = part.PagerText;
            // For example "10;20;50" gives { "10", "20", "50" }. An empty string gives one empty
            // entry, a trailing ';' adds an empty last entry, and a null value throws. The entries
            // stay strings and are not parsed here.
            PagerAvailableSizes = part.PagerAvailableSizes.Split(';');
            DefaultPagerSize = part.DefaultPagerSize;
            ListPostsButtonText = part.ListPostsButtonText;
            ListPostsButtonTitle = part.ListPostsButtonTitle;
            NoFollowLinks = part.NoFollowLinks;
            PostRemovedMessage = part.PostRemovedMessage;

            // None of the values from here on come from the part. To use other texts, set them on
            // the object after it is built.
            usePager = true;
            SortByTitleButtonText = "Title";
            SortByCreationDateButtonText = "Date";
            SortByNbCommentsButtonText = "Comments";
            StickButtonText = "Stick";
            StickButtonTitle = "Keep this post at the top of the list";
            UnStickButtonText = "Unstick";
            UnStickButtonTooltip = "Let this post take its place in the list";
            AddFollowUpButtonText = "Add";
            DeleteFollowUpButtonText = "Delete";
            DeleteFollowUpButtonAlert = "Delete this follow-up?";
            FollowUpAddLabel = "Add a follow-up";
            FollowUpsTitleLabel = "Follow-ups";
            FollowUpSummaryTemplate = "";
            // The text is only the %creationDate% token, so once the token is replaced the result
            // is the bare formatted date.
            FollowUpSummaryCreationDateText = "%creationDate%";
        }

        /// <summary>The store identifier, part of the data file names.</summary>
        public string Id { get; set; }
        /// <summary>The folder of the data files and attachments.</summary>
        public string AbsoluteDirectoryPath { get; set; }
        /// <summary>
        /// This is a DateTime.ToString format string. PostSummary uses it for creation and
        /// last-update dates.
        /// </summary>
        public string DateFormat { get; set; }
        public string BackButtonText { get; set; }
        public string AddPostButtonText { get; set; }
        public string UpdatePostButtonText { get; set; }
        public string CancelUpdatePostButtonText { get; set; }
        public string AddCommentButtonText { get; set; }
        public string DeletePostButtonText { get; set; }
        public string DeletePostButtonTooltip { get; set; }
        public string DeleteCommentButtonText { get; set; }
        public string SubscribeButtonText { get; set; }
        public string UnSubscribeButtonText { get; set; }
        public string PostAddLabel { get; set; }
        public string PostUpdateLabel { get; set; }
        public string CommentAddLabel { get; set; }
        public string FileUploadButtonText { get; set; }
        public string CommentsTitleLabel { get; set; }
        public string PostTitleTextBoxLabel { get; set; }
        public string PostContentTextBoxLabel { get; set; }
        public string PostFileUploadBoxLabel { get; set; }
        public string DeletePostButtonAlert { get; set; }
        public string DeleteCommentButtonAlert { get; set; }
        public string PostSummaryTemplate { get; set; }
        public string PostSummaryNbCommentsText { get; set; }
        /// <summary>
        /// PostSummary replaces %creationDate% in this text with the post's local creation date in
        /// DateFormat. For example, "Posted on %creationDate%" becomes "Posted on " followed by
        /// that date.
        /// </summary>
        public string PostSummaryCreationDateText { get; set; }
        public string PostSummaryLastUpdateText { get; set; }
        public string PostReadCreationDateText { get; set; }
        public string CommentSummaryTemplate { get; set; }
        public string CommentSummaryCreationDateText { get; set; }
        public string PagerAvailableSizesLabel { get; set; }
        /// <summary>
        /// Each entry is a page size taken from the part's ';'-separated list, still held as text.
        /// </summary>
        public string[] PagerAvailableSizes { get; set; }
        public int DefaultPagerSize { get; set; }
        /// <summary>
        /// PostSummary uses ListPostsButtonText as the label of each item's author button and
        /// ListPostsButtonTitle as its tooltip.
        /// </summary>
        public string ListPostsButtonText { get; set; }
        public string ListPostsButtonTitle { get; set; }
        public bool NoFollowLinks { get; set; }
        public string PostRemovedMessage { get; set; }
        /// <summary>
        /// The constructor always sets this to true.
        /// </summary>
        public bool usePager { get; set; }
        public string SortByTitleButtonText { get; set; }
        public string SortByCreationDateButtonText { get; set; }
        public string SortByNbCommentsButtonText { get; set; }
        public string StickButtonText { get; set; }
        public string StickButtonTitle { get; set; }
        public string UnStickButtonText { get; set; }
        public string UnStickButtonTooltip { get; set; }
        public string AddFollowUpButtonText { get; set; }
        public string DeleteFollowUpButtonText { get; set; }
        public string DeleteFollowUpButtonAlert { get; set; }
        public string FollowUpAddLabel { get; set; }
        public string FollowUpsTitleLabel { get; set; }
        public string FollowUpSummaryTemplate { get; set; }
        public string FollowUpSummaryCreationDateText { get; set; }
    }
}
