/*
 * Tests the Blog web part end to end. Each test seeds posts through PostsProvider or through the
 * part's own forms, then checks the rendered lists or the stored posts, comments, follow-ups and
 * files. Open builds a request with a principal holding the given permission value, puts a
 * TestBlog on a page, runs the page's init step and builds the part's child controls. It keeps the
 * part in the blog field, which Render, Write and Click read, so every test calls Open before
 * them. Post-backs are played by raising the post-back event of a LinkButton found in the control
 * tree.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TelbeTro.SiteNote.Components;
using TelbeTro.SiteNote.Hierarchy;
using TelbeTro.SiteNote.WWW;
using TelbeTro.SiteNOTE.Articles;
using TelbeTro.SiteNOTE.Articles.Classes;
using TelbeTro.SiteNOTE.Articles.Controls;
using TelbeTro.SiteNOTE.Articles.Provider;
using TelbeTro.SiteNOTE.Articles.Templates;
using Xunit;

namespace SiteNote.Tests
{
	// The Blog web part on /Blog.aspx, built as a page builds it; Mono cannot render the part itself,
	// so its lists and controls are rendered one by one.
	[Collection("SecurityManager")]
	public class ArticlesTests
	{
		// alice may do everything; bob may add comments and stick posts but is denied deleting posts.
		private const string Alice = "3f000000|0", Bob = "18000000|2000000";

		/// <summary>
		/// Exposes the part's protected EnsureChildControls and CreateArticleInfo so a test can
		/// build the part and reach the ArticleInfo that the providers take.
		/// </summary>
		private class TestBlog : Blog
		{
			/// <summary>
			/// EnsureChildControls creates the child controls only while they are not yet created,
			/// so a second call on the same part does nothing.
			/// </summary>
			public void Build()
			{
				EnsureChildControls();
			}

			/// <summary>
			/// Every provider call in these tests passes this ArticleInfo, so the tests read and
			/// write the same posts as the part.
			/// </summary>
			public ArticleInfo Info()
			{
				return CreateArticleInfo();
			}
		}

		// the Articles module's own list template, which a part other than the Blog uses
		private class PlainBlog : TestBlog
		{
			/// <summary>
			/// Replaces the part's list-item template with a plain PostSummary, so
			/// TitlesAndNamesAreShownAsText can also check text encoding through that template.
			/// </summary>
			protected override PostSummary CreateListItemTemplate()
			{
				return new PostSummary();
			}
		}

		/// <summary>
		/// Lets controls render with RenderControl outside a server form: the empty override skips
		/// the check that would otherwise throw. Turning off event validation lets raised post-back
		/// events pass without registered event data.
		/// </summary>
		private class FormlessPage : SiteNotePage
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
		/// Resolved against the current directory when the test class is built; it is the folder
		/// that the "/Blog/Persist/" URIs in the GetFile links point at.
		/// </summary>
		private readonly string folder = Path.GetFullPath("Blog/Persist");
		private TestBlog blog;

		/// <summary>
		/// xUnit builds a new instance for each test, so the folder is removed before every test
		/// and no attachment or comment file from an earlier test remains.
		/// </summary>
		public ArticlesTests()
		{
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		}

		// One request to the page; after a post-back the page is requested again (Mono's ListView
		// does not re-create its items when bound a second time).
		private ArticleInfo Open(string query, string user, string permission, TestBlog part = null, Page page = null)
		{
			// Each call starts a new request, so the query string and the user apply only to the
			// part built by this call.
			HttpContext context = Web.Request("/Blog.aspx", query);
			// The principal names the "Articles" application with the given allow|deny value, and
			// it is built without contacting the Security Manager.
			context.User = UserPrincipalTests.Principal(user, new string[0], "Articles", permission);
			// A caller may pass its own part so that template properties are already set before
			// the part builds its controls.
			blog = part ?? new TestBlog();
			page = page ?? new FormlessPage();
			// The part is added before the init step so that the recursive init also reaches it.
			page.Controls.Add(blog);
			// the page's Init step, which Mono's System.Web keeps internal
			typeof(Control).GetMethod("InitRecursive", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { null });
			// The child controls are built after init, with the request and its user already in
			// place.
			blog.Build();
			return blog.Info();
		}

		/// <summary>
		/// Opens as the named user but with Alice's permission value, so the post is added even for
		/// bob while UserName still records the given user. CreationDate is daysAgo days before
		/// now, so a larger daysAgo means an older post. A null stickOrder leaves the post unstuck.
		/// </summary>
		private Post Seed(string title, string user, int daysAgo, int? stickOrder = null)
		{
			ArticleInfo info = Open("", user, Alice);
			Post post = new Post { Title = title, Content = "<p>" + title + " content</p>", UserName = user, StickOrder = stickOrder };
			post.CreationDate = DateTime.UtcNow.AddDays(-daysAgo);
			PostsProvider.Add(info, post, false);
			return post;
		}

		/// <summary>
		/// Depth-first, pre-order search that checks root first and returns the first match, or
		/// null when nothing matches. Because the first match wins, tests that face several buttons
		/// with one ID narrow the search with CommandArgument or start it from a sub-list.
		/// </summary>
		private static T Find<T>(Control root, Func<T, bool> match) where T : Control
		{
			T found = root as T;
			if (found != null && match(found))
				return found;
			foreach (Control child in root.Controls)
				if ((found = Find(child, match)) != null)
					return found;
			return null;
		}

		/// <summary>
		/// RaisePostBackEvent is reached through the IPostBackEventHandler interface. If no
		/// LinkButton has this ID, the cast yields null and the call throws NullReferenceException.
		/// </summary>
		private static void Click(Control root, string id)
		{
			((IPostBackEventHandler)Find<LinkButton>(root, b => b.ID == id)).RaisePostBackEvent("");
		}

		/// <summary>
		/// FindControl searches the part's naming container; an unknown id makes the RenderControl
		/// call throw NullReferenceException.
		/// </summary>
		private string Render(string id)
		{
			StringWriter writer = new StringWriter();
			blog.FindControl(id).RenderControl(new HtmlTextWriter(writer));
			return writer.ToString();
		}

		/// <summary>
		/// Fills the title box and the rich-text editor that both the Add and the Update buttons
		/// read.
		/// </summary>
		private void Write(string title, string content)
		{
			Find<TextBox>(blog, t => t.ID == "Title").Text = title;
			Find<CuteEditor.Editor>(blog, e => e.ID == "CuteEditor_editor").Text = content;
		}

		[Fact]
		public void APostIsAddedOnlyWithATitleAndAContent()
		{
			Open("", "alice", Alice);
			Write("First post", "<p>Hello</p>");
			Click(blog, "Add");
			// The post was added during the first request; opening again builds a list that
			// includes it.
			Open("", "alice", Alice);
			Assert.Contains("First post", Render("PostsList"));
			Post post = PostsProvider.GetPosts(blog.Info()).Single();
			Assert.Equal("alice", post.UserName);
			// The form has no e-mail field, so the address is filled in from the user's account.
			Assert.Equal("alice@sitenote.example", post.UserEmail);

			// An empty title and then a content of only a space are each rejected, so the count
			// stays at one.
			Write("", "<p>No title</p>");
			Click(blog, "Add");
			Write("No content", " ");
			Click(blog, "Add");
			Assert.Single(PostsProvider.GetPosts(blog.Info()));
		}

		[Fact]
		public void TheListIsOrderedByStickOrderThenByTheChosenSort()
		{
			// Banana is 3 days old, Apple 1 day old, and Cherry 2 days old but stuck with order
			// 32767.
			Seed("Banana", "alice", 3);
			Seed("Apple", "alice", 1);
			Seed("Cherry", "bob", 2, 32767);
			Open("sort=Title$asc", "alice", Alice);
			string html = Render("PostsList");
			// Cherry comes first because it is stuck; the two others follow by title: Apple, then
			// Banana.
			Assert.True(html.IndexOf("Cherry") < html.IndexOf("Apple") && html.IndexOf("Apple") < html.IndexOf("Banana"));
			Assert.Contains("class=\"AddComment\"", html);
			Open("sort=CreationDate$asc", "alice", Alice);
			html = Render("PostsList");
			// Ascending creation date puts Banana (3 days) before Apple (1 day), still after the
			// stuck Cherry.
			Assert.True(html.IndexOf("Cherry") < html.IndexOf("Banana") && html.IndexOf("Banana") < html.IndexOf("Apple"));
			// a sort that names no property of the posts keeps sorting by creation date
			Open("sort=Author$desc", "alice", Alice);
			// The fallback order is newest first: Apple (1 day) comes before Banana (3 days).
			html = Render("PostsList");
			Assert.True(html.IndexOf("Cherry") < html.IndexOf("Apple") && html.IndexOf("Apple") < html.IndexOf("Banana"));
		}

		[Fact]
		public void ReadingAPostShowsItsTitleDateNofollowLinksAndAttachments()
		{
			Post post = Seed("Links", "alice", 1);
			// The content gets an external link and a [File] marker; Update saves it, and the next
			// Open reads it back.
			post.Content = "<p><a href=\"http://example.org/\">site</a> [File]notes.txt[/File]</p>";
			PostsProvider.Update(Open("", "alice", Alice), post, false);
			// Bob opens the post as a reader who did not write it.
			Open("post=" + post.ID, "bob", Bob);
			string html = Render("PostRead");
			Assert.Contains(">Links</span>", html);
			Assert.Contains("Created on " + post.LocalCreationDate.ToString(blog.DateFormat), html);
			// An external link in the content is rendered with rel="nofollow" added.
			Assert.Contains("href=\"http://example.org/\" rel=\"nofollow\"", html);
			// The [File] marker becomes a GetFile link whose URL-encoded uri is the Persist path,
			// prefixed with the post ID and an underscore.
			Assert.Contains("/SiteNote/WWW/GetFile.aspx?uri=:" + HttpUtility.UrlEncode("/Blog/Persist/" + post.ID + "_notes.txt") + "&attachment=true'>notes.txt</a>", html);
			// Bob is not the owner, so no edit form with its CancelUpdate control is rendered.
			Assert.DoesNotContain("CancelUpdate", html);
		}

		[Fact]
		public void TheOwnerOfAPostWithoutCommentsEditsIt()
		{
			Post post = Seed("Draft", "alice", 1);
			Open("post=" + post.ID, "alice", Alice);
			// The post has no comments and alice owns it, so the read view offers the Update form.
			Assert.Contains("Update", Render("PostRead"));
			Write("Final", "<p>Final content</p>");
			// The update can abort the thread; ResetAbort cancels the abort so the asserts still
			// run.
			try
			{
				Click(blog, "Update");
			}
			catch (System.Threading.ThreadAbortException)
			{
				System.Threading.Thread.ResetAbort();
			}
			Post updated = PostsProvider.GetPost(blog.Info(), post.ID);
			Assert.Equal("Final", updated.Title);
			Assert.Equal("<p>Final content</p>", updated.Content);
			// A saved update stamps LastUpdate, so it no longer holds DateTime.MinValue.
			Assert.NotEqual(DateTime.MinValue, updated.LastUpdate);
		}

		[Fact]
		public void DeletingAPostDeletesItsCommentsAndAttachments()
		{
			Post post = Seed("Old", "bob", 1);
			Post kept = Seed("Kept", "bob", 2);
			ArticleInfo info = Open("", "alice", Alice);
			CommentsProvider.Add(info, post.ID, new Comment { Content = "A comment" }, false);
			// A file named after the post ID with an underscore counts as one of that post's
			// attachments.
			File.WriteAllText(Path.Combine(folder, post.ID + "_old.txt"), "attachment");
			// Each list item has its own Delete button, so the post's button is picked by its
			// CommandArgument, which holds the post ID.
			Render("PostsList");
			((IPostBackEventHandler)Find<LinkButton>(blog.FindControl("PostsList"), b => b.ID == "Delete" && b.CommandArgument == post.ID.ToString())).RaisePostBackEvent("");
			Assert.Null(PostsProvider.GetPost(info, post.ID));
			Assert.NotNull(PostsProvider.GetPost(info, kept.ID));
			// Only files with this post's prefix are checked; the comment file below is named from
			// the ArticleInfo Id and the post ID.
			Assert.Empty(Directory.GetFiles(folder, post.ID + "_*"));
			Assert.False(File.Exists(Path.Combine(folder, "comment_" + info.Id + "_" + post.ID + ".xml")));
			// The delete also shows in the list of the same request, without opening the page
			// again.
			Assert.DoesNotContain("Old", Render("PostsList"));
		}

		[Fact]
		public void CommentsAreAddedAndDeletedAndTheirCountFollows()
		{
			Post post = Seed("Discussed", "alice", 1);
			Open("post=" + post.ID, "bob", Bob);
			Find<CuteEditor.Editor>(blog, e => e.ID == "CommentContent").Text = "<p>Nice post</p>";
			Click(blog, "AddCommentButton");
			// Adding a comment also raises the post's stored comment count to 1.
			Assert.Equal(1, PostsProvider.GetPost(blog.Info(), post.ID).NbComments);
			Open("post=" + post.ID, "bob", Bob);
			Assert.Contains("Nice post", Render("PostRead"));
			// Bob's permission value does not show him the comment's delete link.
			Assert.DoesNotContain("DeleteCommentButton", Render("PostRead"));

			Open("post=" + post.ID, "alice", Alice);
			// On the read view the first LinkButton with the ID Delete belongs to the comment.
			Click(blog, "Delete");
			Assert.Equal(0, PostsProvider.GetPost(blog.Info(), post.ID).NbComments);
			// Removing the only comment sets the count back to 0 and LastComment back to
			// DateTime.MinValue.
			Assert.Equal(DateTime.MinValue, PostsProvider.GetPost(blog.Info(), post.ID).LastComment);
			Assert.DoesNotContain("Nice post", Render("PostRead"));
		}

		[Fact]
		public void TheOwnerAddsAndDeletesFollowUps()
		{
			Post post = Seed("Followed", "alice", 1);
			// The post gets a comment before alice opens it to add the follow-up.
			CommentsProvider.Add(Open("", "alice", Alice), post.ID, new Comment { Content = "First!" }, false);
			Open("post=" + post.ID, "alice", Alice);
			Find<CuteEditor.Editor>(blog, e => e.ID == "FollowUpContent").Text = "<p>More news</p>";
			Click(blog, "AddFollowUpButton");
			Assert.Single(FollowUpsProvider.GetFollowUps(blog.Info(), post.ID));
			Open("post=" + post.ID, "bob", Bob);
			Assert.Contains("More news", Render("PostRead"));
			// Bob sees the follow-up but not the form to write one.
			Assert.Null(Find<Control>(blog, c => c.ID == "FollowUpCreate"));
			Open("post=" + post.ID, "alice", Alice);
			// The search starts from FollowUpsList so that the follow-up's Delete is raised, not
			// another Delete on the page.
			Click(blog.FindControl("FollowUpsList"), "Delete");
			Assert.Empty(FollowUpsProvider.GetFollowUps(blog.Info(), post.ID));
		}

		[Fact]
		public void TheAuthorViewListsOnlyThatAuthorsPostsAndSticksThem()
		{
			Post mine = Seed("Bob's post", "bob", 1);
			Seed("Alice's post", "alice", 2);
			Open("", "bob", Bob);
			// Raising ListPosts with the author's name as CommandArgument switches the part to the
			// AuthorsList view for that author.
			Render("PostsList");
			((IPostBackEventHandler)Find<LinkButton>(blog.FindControl("PostsList"), b => b.ID == "ListPosts" && b.CommandArgument == "bob")).RaisePostBackEvent("");
			string html = Render("AuthorsList");
			Assert.Contains("Bob&#39;s post", html);
			Assert.DoesNotContain("Alice&#39;s post", html);
			// The author view has no post delete link for bob, whose value denies deleting posts.
			Assert.DoesNotContain("DeletePostButton", html);

			Click(blog.FindControl("AuthorsList"), "Stick");
			// Sticking a post gives it the order 32767, the same value that the sort test uses.
			Assert.Equal(32767, PostsProvider.GetPost(blog.Info(), mine.ID).StickOrder);
			Open("", "bob", Bob);
			Render("PostsList");
			((IPostBackEventHandler)Find<LinkButton>(blog.FindControl("PostsList"), b => b.ID == "ListPosts" && b.CommandArgument == "bob")).RaisePostBackEvent("");
			Render("AuthorsList");
			Click(blog.FindControl("AuthorsList"), "UnStick");
			// Unsticking clears the order back to null.
			Assert.Null(PostsProvider.GetPost(blog.Info(), mine.ID).StickOrder);

			// The control is used outside any page, so its articleContext is set by hand before
			// MoveUpPost.
			PostsListAuthor author = new PostsListAuthor(ListItemType.Item);
			author.articleContext = new ArticleContext(blog.Info());
			mine.StickOrder = 5;
			PostsProvider.Update(blog.Info(), mine, false);
			author.MoveUpPost(mine.ID.ToString());
			// Moving up raises the order by one: 5 becomes 6.
			Assert.Equal(6, PostsProvider.GetPost(blog.Info(), mine.ID).StickOrder);

			// a viewer who may not stick posts sees them without the stick buttons
			Open("", "carol", "8000000|0");
			// Carol's part is built under her own permission value.
			Render("PostsList");
			((IPostBackEventHandler)Find<LinkButton>(blog.FindControl("PostsList"), b => b.ID == "ListPosts" && b.CommandArgument == "bob")).RaisePostBackEvent("");
			html = Render("AuthorsList");
			Assert.Contains("Bob&#39;s post", html);
			Assert.DoesNotContain("StickPostButton", html);
		}

		[Fact]
		public void AnAttachmentGoesThroughTmpFilesToItsPostAndIsServedByGetFile()
		{
			// markers without an upload, before any temporary folder exists
			ArticleInfo info = Open("", "alice", Alice);
			Write("Without upload", "<p>See [File]missing.txt[/File]</p>");
			Click(blog, "Add");
			Assert.Single(PostsProvider.GetPosts(info));

			// this session's uploads wait in their own folder, under a name the site never serves;
			// a marker that climbs out of it moves nothing
			string uploads = Path.Combine(folder, "tmpFiles_", "session");
			// A second session folder and a file directly under tmpFiles_ stand beside the upload
			// folder.
			Directory.CreateDirectory(uploads);
			Directory.CreateDirectory(Path.Combine(folder, "tmpFiles_", "other"));
			File.WriteAllText(Path.Combine(uploads, "report.txt.resx"), "quarterly figures");
			File.WriteAllText(Path.Combine(folder, "tmpFiles_", "other", "pending.txt.resx"), "another user's upload");
			File.WriteAllText(Path.Combine(folder, "tmpFiles_", "outside.txt.resx"), "not an upload");
			Write("With attachment", "<p>See [File]report.txt[/File] and [File]../outside.txt[/File]</p>");
			Click(blog, "Add");
			Post post = PostsProvider.GetPosts(info).Single(p => p.Title == "With attachment");
			// The ".resx" suffix is dropped and the post ID plus an underscore is prefixed, so
			// report.txt.resx becomes {id}_report.txt in the Persist folder.
			Assert.Equal("quarterly figures", File.ReadAllText(Path.Combine(folder, post.ID + "_report.txt")));
			// The moved upload no longer remains in the session folder.
			Assert.Empty(Directory.GetFiles(uploads));
			Assert.True(File.Exists(Path.Combine(folder, "tmpFiles_", "other", "pending.txt.resx")));
			Assert.True(File.Exists(Path.Combine(folder, "tmpFiles_", "outside.txt.resx")));

			StringWriter output = new StringWriter();
			// GetFile is run as a handler on its own request, with the response writing into
			// output.
			HttpContext context = Web.Request("/SiteNote/WWW/GetFile.aspx", "uri=:" + HttpUtility.UrlEncode("/Blog/Persist/" + post.ID + "_report.txt") + "&attachment=true", null, output);
			((IHttpHandler)new GetFile()).ProcessRequest(context);
			// Flush pushes the buffered response into the StringWriter before it is read.
			context.Response.Flush();
			Assert.Contains("quarterly figures", output.ToString());

			// only a file of a Persist folder is sent
			output = new StringWriter();
			// A uri outside any Persist folder gets 404.
			context = Web.Request("/SiteNote/WWW/GetFile.aspx", "uri=:/SiteNote.Tests.dll.config", null, output);
			((IHttpHandler)new GetFile()).ProcessRequest(context);
			context.Response.Flush();
			Assert.Equal(404, context.Response.StatusCode);
			// None of the config file's text reaches the response.
			Assert.DoesNotContain("encryptionKey", output.ToString());
		}

		[Fact]
		public void DeleteLinksShowOnlyWithTheirPermission()
		{
			Post post = Seed("Guarded", "alice", 1);
			CommentsProvider.Add(Open("", "alice", Alice), post.ID, new Comment { Content = "Hi" }, false);
			Open("", "bob", Bob);
			// Bob is denied deleting posts, so the list has no post delete link.
			Assert.DoesNotContain("DeletePostButton", Render("PostsList"));
			Open("post=" + post.ID, "bob", Bob);
			Assert.DoesNotContain("DeleteCommentButton", Render("PostRead"));
			Open("", "alice", Alice);
			Assert.Contains("DeletePostButton", Render("PostsList"));
			Open("post=" + post.ID, "alice", Alice);
			// Alice's full value shows both delete links.
			Assert.Contains("DeleteCommentButton", Render("PostRead"));
		}

		[Fact]
		public void DatesAreShownInTheModulesTimeZoneAfterModuleLoading()
		{
			Post post = Seed("Timed", "alice", 0);
			// Loading the module assembly sets the time zone that local dates are converted to,
			// here Asia/Tokyo.
			ModuleLoader.Load(new[] { typeof(Blog).Assembly });
			DateTime tokyo = TimeZoneInfo.ConvertTimeFromUtc(post.CreationDate, TimeZoneInfo.FindSystemTimeZoneById("Asia/Tokyo"));
			Assert.Equal(tokyo, PostsProvider.GetPost(blog.Info(), post.ID).LocalCreationDate);
			Open("", "alice", Alice);
			string list = Render("PostsList");
			Assert.Contains(tokyo.ToString(blog.DateFormat), list);
			// The post was never updated, so the list shows no "Last update:" line.
			Assert.DoesNotContain("Last update:", list);
		}

		[Fact]
		public void TitlesAndNamesAreShownAsText()
		{
			Post post = Seed("Q&A <live>", "R&D <team>", 1);
			ArticleInfo info = Open("", "alice", Alice);
			CommentsProvider.Add(info, post.ID, new Comment { Content = "<p>Hi</p>", UserName = "<Ann>", UserEmail = "ann@x'y" }, false);
			FollowUpsProvider.Add(info, post.ID, new FollowUp { Content = "<p>News</p>", UserName = "<Ann>" });
			string list = Render("PostsList");
			// Titles and user names are HTML-encoded in the list.
			Assert.Contains("Q&amp;A &lt;live&gt;", list);
			Assert.Contains("R&amp;D &lt;team&gt;", list);
			Open("post=" + post.ID, "bob", Bob);
			string read = Render("PostRead");
			Assert.Contains("Q&amp;A &lt;live&gt;", read);
			// A commenter's name is encoded inside the mailto link, and the apostrophe of the
			// address becomes &#39;.
			Assert.Contains("<a href='mailto:ann@x&#39;y'>&lt;Ann&gt;</a>", read);
			Assert.Contains("<span class='userNameLabel'>&lt;Ann&gt;</span>", read);
			// Comment content is HTML and is kept as written, not encoded.
			Assert.Contains("<p>Hi</p>", read);
			Assert.DoesNotContain("<Ann>", read);

			// Custom summary templates get the same encoding: %title% and %userName% are filled
			// with encoded text.
			Open("", "alice", Alice, new TestBlog { PostSummaryTemplate = "%title% by %userName%" });
			Assert.Contains("Q&amp;A &lt;live&gt; by R&amp;D &lt;team&gt;", Render("PostsList"));
			Open("post=" + post.ID, "bob", Bob, new TestBlog { CommentSummaryTemplate = "%userInfos%: %content%" });
			Assert.Contains("<a href='mailto:ann@x&#39;y'>&lt;Ann&gt;</a>: <p>Hi</p>", Render("PostRead"));
			// The Articles module's own list template encodes the title too.
			Open("", "alice", Alice, new PlainBlog());
			Assert.Contains("Q&amp;A &lt;live&gt;", Render("PostsList"));
		}

		[Fact]
		public void PostsAndCommentsAreAddedOnAnOrdinaryPage()
		{
			// A plain Page, not a SiteNotePage, hosts the part; event validation is off so the
			// raised post-backs are accepted.
			ArticleInfo info = Open("", "alice", Alice, null, new Page { EnableEventValidation = false });
			Write("Outside SiteNote", "<p>Plain page</p>");
			Click(blog, "Add");
			Post post = PostsProvider.GetPosts(info).Single();
			Open("post=" + post.ID, "bob", Bob, null, new Page { EnableEventValidation = false });
			Find<CuteEditor.Editor>(blog, e => e.ID == "CommentContent").Text = "<p>Seen</p>";
			Click(blog, "AddCommentButton");
			Assert.Equal(1, PostsProvider.GetPost(info, post.ID).NbComments);
		}
	}
}
