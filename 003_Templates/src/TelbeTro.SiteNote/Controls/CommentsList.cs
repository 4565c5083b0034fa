/*
 * Shows the comments of the video named by the query string's v value. While building its children
 * it looks the video up and sets up a ListView for it. The list's layout wraps the items in a ul,
 * and its item template is a CommentSummary for that video. The list is then bound to the Comments
 * module's comments for the video's Id. Each ListUpdated raised by the summary binds the list
 * again.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TelbeTro.SiteNOTE.Comments.Classes;
using TelbeTro.SiteNOTE.Comments.Provider;
using TelbeTro.SiteNOTE.Comments.Templates;
using TelbeTro.SiteNote.Components;
using TelbeTro.SiteNote.Components.Videos;

namespace TelbeTro.SiteNote.Controls
{
	/// <summary>The comments of the current video (?v=), through the Comments module.</summary>
	public class CommentsList : CompositeControl
	{
		private ListView list;
		/// <summary>
		/// Set in CreateChildControls just before the first Bind. Later rebinds read it from here.
		/// </summary>
		private Guid subjectId;
		private CommentsInfo commentsData = new CommentsInfo();

		public CommentsInfo CommentsData
		{
			get { return commentsData; }
		}

		private Video CurrentVideo
		{
			get
			{
				string v = HttpContext.Current.Request.QueryString["v"];
				// A missing v gives null, and so does a number that is not in the data file,
				// through Find.
				return v == null ? null : Settings._settings.VideoProvider.GetVideoByYtNumero(v, null);
			}
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();
			Video video = CurrentVideo;
			// Without a video no children are made, and list stays null.
			if (video == null)
				return;
			CommentSummary summary = new CommentSummary(ListItemType.Item, video.Id);
			summary.CommentsData = commentsData;
			summary.ListUpdated += new EventHandler(summary_ListUpdated);
			list = new ListView();
			list.ID = "Comments";
			list.LayoutTemplate = new Layout();
			list.ItemTemplate = summary;
			Controls.Add(list);
			subjectId = video.Id;
			Bind();
		}

		private void Bind()
		{
			list.DataSource = CommentsProvider.GetComments(subjectId);
			list.DataBind();
		}

		private void summary_ListUpdated(object sender, EventArgs e)
		{
			Bind();
		}

		private class Layout : ITemplate
		{
			public void InstantiateIn(Control container)
			{
				PlaceHolder items = new PlaceHolder();
				// The ListView puts its items in place of the control with this ID, its default
				// item placeholder, so the ID must match.
				items.ID = "itemPlaceholder";
				container.Controls.Add(new LiteralControl("<ul class=\"CommentsList\">"));
				container.Controls.Add(items);
				container.Controls.Add(new LiteralControl("</ul>"));
			}
		}
	}
}
