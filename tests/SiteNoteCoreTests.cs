/*
 * Tests the SiteNote core against the test configuration: page lookup in the hierarchy, online and
 * offline page modes, the last-updated control, the security HttpModule's sign-in from a
 * principalID parameter, the settings' time zone, the user's language across a session, and
 * membership backed by the Security Manager. Each test begins with its own request from
 * Web.Request.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Xml;
using TelbeTro.SiteNote.Components;
using TelbeTro.SiteNote.Hierarchy;
using TelbeTro.SiteNote.Web.Controls;
using Xunit;

namespace SiteNote.Tests
{
	[Collection("SecurityManager")]
	public class SiteNoteCoreTests
	{
		private readonly SecurityManagerFixture fixture;

		public SiteNoteCoreTests(SecurityManagerFixture fixture)
		{
			this.fixture = fixture;
		}

		[Fact]
		public void GetPageWithPathAnswersOnlyListedPages()
		{
			Web.Request("/Default.aspx");
			// The lookup ignores case and the query string; a path that is not listed gives null.
			Assert.Equal("Accueil", Settings._settings.HierarchyProvider.GetPageWithPath("/pages/fr-be.aspx?x=1").SiteNotePageInfo.Title);
			Assert.Null(Settings._settings.HierarchyProvider.GetPageWithPath("/Pages/nl-BE.aspx"));
			Assert.Null(Settings._settings.HierarchyProvider.GetPageWithPath("/Drafts/news.aspx"));
		}

		[Fact]
		public void OnlineAndOfflineRequestsGetTheirPageInfoAndMode()
		{
			Web.Request("/Default.aspx");
			SiteNotePage online = new SiteNotePage();
			Assert.Equal("/Default.aspx", online.SiteNotePageInfo.VirtualPath);
			Assert.Equal("sitenote, blog", online.SiteNotePageInfo.Keywords);
			Assert.Equal(SiteNotePage.SiteNoteModeEnum.View, online.SiteNoteMode);
			Assert.False(Utils._InAdminMode);

			// A path ending in ".off.aspx" puts the page in Edit mode and turns admin mode on.
			Web.Request("/Default.off.aspx");
			SiteNotePage offline = new SiteNotePage();
			Assert.Equal("/Default.off.aspx", offline.SiteNotePageInfo.VirtualPath);
			Assert.Equal("The SiteNote home page", offline.SiteNotePageInfo.Description);
			Assert.Equal(SiteNotePage.SiteNoteModeEnum.Edit, offline.SiteNoteMode);
			Assert.True(Utils._InAdminMode);
		}

		private static string RenderLastUpdated(string path)
		{
			Web.Request(path);
			PageLastUpdatedControl control = new PageLastUpdatedControl();
			// The control reads its page's SiteNotePageInfo, so a SiteNotePage is attached before
			// it renders.
			control.Page = new SiteNotePage();
			StringWriter writer = new StringWriter();
			control.RenderControl(new HtmlTextWriter(writer));
			return writer.ToString();
		}

		[Fact]
		public void PageLastUpdatedShowsWhoAndWhen()
		{
			Assert.Equal("<div class=\"PageLastUpdated\"><span>Last updated by alice on " + new DateTime(2026, 11, 2).ToShortDateString() + "</span></div>", RenderLastUpdated("/Default.aspx"));
			Assert.Contains("on " + new DateTime(2026, 11, 5).ToShortDateString() + "<", RenderLastUpdated("/Default.off.aspx"));
		}

		/// <summary>
		/// Exposes the module's request handlers: the protected one is called directly and the
		/// non-public authenticate handler through reflection. AuthenticateRequest returns the
		/// resulting user name, or null.
		/// </summary>
		private class SecurityModule : TelbeTro.Suite.Core.Security.API.WWW.HttpModule
		{
			public void AcquireRequestState()
			{
				Application_AcquireRequestState(this, EventArgs.Empty);
			}

			public string AuthenticateRequest()
			{
				typeof(TelbeTro.Suite.Core.Security.API.WWW.HttpModule).GetMethod("Application_OnAuthenticateRequest", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, new object[] { this, EventArgs.Empty });
				return HttpContext.Current.User == null ? null : HttpContext.Current.User.Identity.Name;
			}
		}

		[Fact]
		public void APrincipalIdSignsInOnlyWithTheSitesFormsTicket()
		{
			string alice = "4a7e9c3d-2b1f-4e6a-9d8c-5f0e1a2b3c04";
			Assert.NotNull(fixture.Manager);
			System.Security.Principal.IPrincipal caller = Thread.CurrentPrincipal;
			try
			{
				// The cached anonymous principal is dropped so that this request does not reuse
				// one left by an earlier test.
				HttpRuntime.Cache.Remove("SecurityPrincipal_Anonymous");
				HttpContext bare = Web.Request("/Default.aspx", "principalID=" + alice);
				Assert.Null(new SecurityModule().AuthenticateRequest());
				// A bare principal ID is rejected with status 401 and no user.
				Assert.Equal(401, bare.Response.StatusCode);
				HttpRuntime.Cache.Remove("SecurityPrincipal_Anonymous");
				// The same ID wrapped in an encrypted forms ticket signs in as alice.
				Web.Request("/Default.aspx", "principalID=" + HttpUtility.UrlEncode(FormsAuthentication.Encrypt(new FormsAuthenticationTicket(alice, false, 30))));
				Assert.Equal("alice", new SecurityModule().AuthenticateRequest());
				Web.Request("/Default.aspx");
				// Without principalID, the request is signed in as the anonymous user.
				Assert.Equal("anonymous", new SecurityModule().AuthenticateRequest());
			}
			finally
			{
				Thread.CurrentPrincipal = caller;
			}
		}

		[Fact]
		public void WithoutATimeZoneTheServersOwnIsUsed()
		{
			XmlDocument section = new XmlDocument();
			section.LoadXml("<siteNote virtualPath=\"SiteNote\" hierarchyFile=\"Data/hierarchy.xml\" videosFile=\"App_Data/videos.xml\" />");
			// The section has no time zone attribute, so the server's local zone is used.
			Assert.Equal(TimeZoneInfo.Local.Id, new Settings(section.DocumentElement).TimeZone.Id);
		}

		[Fact]
		public void TheLanguageSetInTheSessionIsReadBackAfterTheSecurityModule()
		{
			HttpContext first = Web.Request("/Pages/fr-BE.aspx");
			Assert.Null(Language._GetLanguageUser());
			// The page's language comes from the path, with any query string ignored.
			Assert.Equal("fr-BE", Language._GetPageLanguage("/Pages/fr-BE.aspx?x=1"));
			Assert.Equal("nl", Language._GetPageLanguage("/nl/news.off.aspx"));
			Language._SetLanguageUser("nl-BE");
			// The session of the first request is handed to the next one, so the language stored
			// in it carries over.
			HttpSessionStateContainer session = (HttpSessionStateContainer)SessionStateUtility.GetHttpSessionStateFromContext(first);

			Web.Request("/Default.aspx", "", session);
			// The module's AcquireRequestState step reads the language back from the session.
			new SecurityModule().AcquireRequestState();
			Assert.Equal("nl-BE", Language._GetLanguageUser());
		}

		[Fact]
		public void MembershipAnswersTheSecurityManagersUsers()
		{
			Web.Request("/Default.aspx");
			// The part before the backslash is dropped, so "SITENOTE\\alice" gives "alice".
			Assert.Equal("alice", Utils._GetUserName("SITENOTE\\alice"));
			MembershipUser user = Membership.GetUser(Utils._GetUserName("alice"));
			Assert.Equal("alice", user.UserName);
			Assert.Equal("alice@sitenote.example", user.Email);
			Assert.Equal(new Guid("4a7e9c3d-2b1f-4e6a-9d8c-5f0e1a2b3c04"), user.ProviderUserKey);
			// An unknown user gives null rather than an exception.
			Assert.Null(Membership.GetUser("nobody"));
		}
	}
}
