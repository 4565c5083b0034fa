/*
 * Tests the videos control and the comments list against copies of Data/videos.xml and
 * Data/comments.xml. The constructor writes these copies into App_Data before each test, so a
 * rating or a deleted comment does not carry over to the next one. The video is chosen by the v
 * parameter of the request that Web.Request builds. CommentsOf also sets a "Comments" principal
 * and places the list on a page that renders outside a form.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using TelbeTro.SiteNote.Components;
using TelbeTro.SiteNote.Controls;
using TelbeTro.SiteNOTE.Comments.Security;
using Xunit;

namespace SiteNote.Tests
{
	public class CommentsAndVideosTests
	{
		/// <summary>
		/// Granted allows and Denied denies the same bits, the single bit 1UL &lt;&lt; 37 that
		/// HasPermission is asked about below.
		/// </summary>
		private const string Granted = "2000000000|0", Denied = "0|2000000000";

		public CommentsAndVideosTests()
		{
			Directory.CreateDirectory("App_Data");
			File.Copy("Data/videos.xml", "App_Data/videos.xml", true);
			File.Copy("Data/comments.xml", "App_Data/comments.xml", true);
		}

		/// <summary>
		/// The control is built without its markup, so its Rating is created here and exposed
		/// through RatingControl.
		/// </summary>
		private class VideosControl : Controls_Videos
		{
			public VideosControl()
			{
				Rating = new Rating();
			}

			public Rating RatingControl
			{
				get { return Rating; }
			}
		}

		[Fact]
		public void VideoPropertiesComeFromTheCurrentVideo()
		{
			Web.Request("/Videos.aspx", "v=dQw4w9WgXcQ");
			VideosControl videos = new VideosControl();
			// With a known v, each property is read from that video's entry.
			Assert.Equal("/Images/Videos/opening.png", videos.VideoID);
			Assert.Equal("alice", videos.UserName);
			Assert.Equal("alice@sitenote.example", videos.UserEmail);
			Assert.Equal("4", videos.NbCotations);
			// The average is compared through decimal.ToString, so the expected text follows the
			// current culture.
			Assert.Equal((7.5m).ToString(), videos.Cotation);

			Web.Request("/Videos.aspx");
			videos = new VideosControl();
			// Without v there is no current video, and each property falls back to a default
			// value.
			Assert.Null(videos.currentVideo);
			Assert.Equal("Inconnu", videos.UserName);
			Assert.Equal("", videos.UserEmail);
			Assert.Equal("0", videos.NbCotations);
			Assert.Equal("0", videos.Cotation);
		}

		[Fact]
		public void ARatingIsAddedOnceAndTheRatingBecomesReadOnly()
		{
			Web.Request("/Videos.aspx", "v=M7lc1UVf-VE");
			VideosControl videos = new VideosControl();
			// No markup wires the Changed event, so the handler is attached by hand before the
			// post-back is raised.
			videos.RatingControl.Changed += videos.rating_Changed;
			((IPostBackEventHandler)videos.RatingControl).RaisePostBackEvent("4");
			// After one rating the control becomes read-only.
			Assert.True(videos.RatingControl.ReadOnly);
			Assert.Equal("1", videos.NbCotations);
			Assert.Equal("8", videos.Cotation);
			((IPostBackEventHandler)videos.RatingControl).RaisePostBackEvent("1");
			// The second value is ignored, so the count stays at 1.
			Assert.Equal("1", videos.NbCotations);
		}

		private class FormlessPage : Page
		{
			public FormlessPage()
			{
				EnableEventValidation = false;
			}

			public override void VerifyRenderingInServerForm(Control control)
			{
			}
		}

		/// <summary>
		/// Each call starts a new request and a new list, so a permission value holds only for the
		/// list it returns.
		/// </summary>
		private static CommentsList CommentsOf(string video, string permission)
		{
			HttpContext context = Web.Request("/Videos.aspx", "v=" + video);
			context.User = UserPrincipalTests.Principal("alice", new string[0], "Comments", permission);
			CommentsList list = new CommentsList();
			new FormlessPage().Controls.Add(list);
			return list;
		}

		private static string Render(Control control)
		{
			StringWriter writer = new StringWriter();
			control.RenderControl(new HtmlTextWriter(writer));
			return writer.ToString();
		}

		/// <summary>
		/// Denied hides the backstage comment and the delete links. Comment text is HTML-encoded,
		/// and the order follows the stored comments.
		/// </summary>
		[Fact]
		public void CommentsAreListedWithAndWithoutASummaryTemplate()
		{
			CommentsList list = CommentsOf("dQw4w9WgXcQ", Denied);
			string html = Render(list);
			Assert.Contains("<div class=\"CommentContent\">Great opening!</div>", html);
			Assert.Contains("<a href='mailto:bob@sitenote.example'>bob</a>", html);
			Assert.Contains("<span class='userNameLabel'>carol</span>", html);
			Assert.DoesNotContain("Backstage comment", html);
			Assert.DoesNotContain("DeleteCommentButton", html);
			Assert.True(html.IndexOf("Great opening!") < html.IndexOf("See you next year."));
			Assert.Contains("<div class=\"CommentContent\">Use &lt;b&gt; for bold.</div>", html);
			Assert.Contains("<a href='mailto:rd@x&#39;y'>R&amp;D &lt;team&gt;</a>", html);

			list = CommentsOf("dQw4w9WgXcQ", Denied);
			// With a summary template, %userInfos% becomes the mailto link or the name span, and
			// %content% becomes the encoded text.
			list.CommentsData.CommentSummaryTemplate = "<b>%userInfos%</b>: %content%";
			html = Render(list);
			Assert.Contains("<div class=\"CommentSummary\"><b><span class='userNameLabel'>carol</span></b>: See you next year.</div>", html);
			Assert.Contains("<b><a href='mailto:rd@x&#39;y'>R&amp;D &lt;team&gt;</a></b>: Use &lt;b&gt; for bold.", html);
		}

		/// <summary>
		/// Depth-first search that matches only on CommandArgument, so it returns the first
		/// LinkButton carrying the comment's id.
		/// </summary>
		private static LinkButton DeleteButton(Control control, string commentId)
		{
			LinkButton button = control as LinkButton;
			if (button != null && button.CommandArgument == commentId)
				return button;
			foreach (Control child in control.Controls)
				if ((button = DeleteButton(child, commentId)) != null)
					return button;
			return null;
		}

		[Fact]
		public void TheDeleteButtonRemovesAComment()
		{
			CommentsList list = CommentsOf("dQw4w9WgXcQ", Granted);
			Assert.Contains("DeleteCommentButton", Render(list));
			((IPostBackEventHandler)DeleteButton(list, "a1000000-0000-4000-8000-000000000002")).RaisePostBackEvent("");
			string html = Render(list);
			Assert.Contains("Great opening!", html);
			Assert.DoesNotContain("See you next year.", html);
			// The comment is removed from the App_Data copy as well as from the rendered list.
			Assert.DoesNotContain("See you next year.", File.ReadAllText("App_Data/comments.xml"));
		}

		[Fact]
		public void HasPermissionForAGrantedAMissingAndADeniedBit()
		{
			CommentsOf("dQw4w9WgXcQ", Granted);
			// A granted bit gives true and a bit that is not set gives false.
			Assert.True(SecurityProvider.HasPermission(1UL << 37));
			Assert.False(SecurityProvider.HasPermission(1UL << 36));
			CommentsOf("dQw4w9WgXcQ", Denied);
			// A denied bit gives false here.
			Assert.False(SecurityProvider.HasPermission(1UL << 37));
			// The check reads HttpContext.Current.User, and a principal for another application
			// gets nothing, even with the same value.
			HttpContext.Current.User = UserPrincipalTests.Principal("bob", new string[0], "Articles", Granted);
			Assert.False(SecurityProvider.HasPermission(1UL << 37));
		}
	}
}
