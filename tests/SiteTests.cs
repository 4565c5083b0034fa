/*
 * Runs the site end to end. A class fixture starts the site with start.sh and waits until the home
 * page answers. A client that keeps its cookies fetches pages and posts the login form, and the
 * tests check who the page says is signed in and in which culture. Each test makes its own client,
 * so cookies never pass between tests, while all tests of the class share one site process that is
 * stopped with SIGTERM after the last one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;

namespace SiteNote.Tests
{
	// The site started by the README's start command (start.sh): nginx, Mono's FastCGI server and the stand-in.
	public class SiteFixture : IDisposable
	{
		/// <summary>
		/// Paths are appended straight after the trailing slash, so callers pass them without a
		/// leading '/'.
		/// </summary>
		public const string Address = "http://127.0.0.1:8080/";
		private Process process;

		public SiteFixture()
		{
			// The directory four levels above the test binary's is taken as the one holding
			// start.sh, and the script path is quoted so that spaces survive bash.
			string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
			process = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(root, "start.sh") + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
			// Polls up to 120 times, 500 ms apart, which is about a minute. If the site never
			// answers, the constructor still returns and the tests fail on their own requests.
			for (int i = 0; i < 120; i++)
			{
				try
				{
					if (new SiteClient().Get("SiteNoteWebApp/Default.aspx").Contains("Signed in as"))
						return;
				}
				catch (WebException)
				{
				}
				Thread.Sleep(500);
			}
		}

		public void Dispose()
		{
			// Signals the bash process started above, then waits up to 10 seconds for it to exit.
			Process.Start("kill", "-TERM " + process.Id).WaitForExit();
			process.WaitForExit(10000);
		}
	}

	// A browser: keeps its cookies, does not follow redirects.
	public class SiteClient
	{
		/// <summary>
		/// There is one container per client, so session and login cookies carry across its
		/// requests but never to another client.
		/// </summary>
		private readonly CookieContainer cookies = new CookieContainer();
		public HttpStatusCode Status;
		public string Location;

		private string Send(HttpWebRequest request)
		{
			request.CookieContainer = cookies;
			request.AllowAutoRedirect = false;
			// GetResponse throws WebException for error statuses, so Status and Location only take
			// values from responses that did not fail. Because redirects are not followed, a 302
			// and its target stay visible.
			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
			{
				Status = response.StatusCode;
				Location = response.Headers["Location"];
				return reader.ReadToEnd();
			}
		}

		public string Get(string path)
		{
			return Send((HttpWebRequest)WebRequest.Create(SiteFixture.Address + path));
		}

		public string LogIn(string name, string password)
		{
			string path = "Login.aspx?ReturnUrl=%2fSiteNoteWebApp%2fDefault.aspx";
			string form = Get(path);
			StringBuilder data = new StringBuilder();
			// Copies every hidden input of the form, such as the page's view state, so the
			// postback is accepted. The pattern needs the attributes in the order type, name, id,
			// value, and each value is HTML-decoded before it is URL-encoded.
			foreach (Match hidden in Regex.Matches(form, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\""))
				data.Append(hidden.Groups[1].Value).Append('=').Append(HttpUtility.UrlEncode(HttpUtility.HtmlDecode(hidden.Groups[2].Value))).Append('&');
			data.Append("UserName=").Append(HttpUtility.UrlEncode(name)).Append("&Password=").Append(HttpUtility.UrlEncode(password)).Append("&LoginButton=Log+in");
			// Posts to the same URL so that ReturnUrl survives. The third test expects a
			// successful login to be answered with a 302 to Default.aspx.
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(SiteFixture.Address + path);
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			byte[] body = Encoding.UTF8.GetBytes(data.ToString());
			using (Stream stream = request.GetRequestStream())
				stream.Write(body, 0, body.Length);
			return Send(request);
		}
	}

	[Collection("SecurityManager")]
	public class SiteTests : IClassFixture<SiteFixture>
	{
		/// <summary>
		/// The parameters only make xUnit build both fixtures before any test. The collection
		/// shares the SecurityManagerFixture and keeps these tests from running in parallel with
		/// the rest of that collection.
		/// </summary>
		public SiteTests(SecurityManagerFixture securityManager, SiteFixture site)
		{
		}

		[Fact]
		public void AnAnonymousVisitorIsAuthenticatedAgainstTheSecurityManager()
		{
			SiteClient browser = new SiteClient();
			Assert.Contains("Signed in as anonymous (en-US)", browser.Get("SiteNoteWebApp/Default.aspx"));
			Assert.Equal(HttpStatusCode.OK, browser.Status);
		}

		[Fact]
		public void ALoginIsRefusedWithAWrongPasswordOrAnEmptyField()
		{
			SiteClient browser = new SiteClient();
			// A single browser is used for both attempts, so this also checks that failed posts
			// leave no sign-in cookie behind. An empty password gives an empty message rather than
			// the incorrect-credentials one.
			Assert.Contains("<span id=\"Message\" class=\"LoginMessage\">Nom d'utilisateur ou mot de passe incorrect.</span>", browser.LogIn("alice", "wrong"));
			Assert.Equal(HttpStatusCode.OK, browser.Status);
			string page = browser.LogIn("alice", "");
			Assert.Contains("<span id=\"Message\" class=\"LoginMessage\"></span>", page);
			Assert.Equal(HttpStatusCode.OK, browser.Status);
			Assert.Contains("Signed in as anonymous", browser.Get("SiteNoteWebApp/Default.aspx"));
		}

		[Fact]
		public void ALoggedInUserCarriesTheirLanguage()
		{
			SiteClient browser = new SiteClient();
			browser.LogIn("bob", "bob-secret");
			// Success shows up as the redirect, not as a page. The language then comes from the
			// cookies the redirect left behind.
			Assert.Equal(HttpStatusCode.Found, browser.Status);
			Assert.Equal("/SiteNoteWebApp/Default.aspx", browser.Location);
			Assert.Contains("Signed in as bob (nl-BE)", browser.Get("SiteNoteWebApp/Default.aspx"));
		}
	}
}
