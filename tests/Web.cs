/*
 * Builds an in-process HttpContext for code under test. The static constructor fills in the
 * AppDomain data the ASP.NET runtime reads for its application paths, and Request then creates a
 * context with a session and makes it current.
 */
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;

namespace SiteNote.Tests
{
	// A request as the site receives it, made current, with the application path the Remoting HttpModule stores.
	internal static class Web
	{
		/// <summary>
		/// A static constructor runs before the first Request call, so these values are in place
		/// when the first HttpContext is built.
		/// </summary>
		static Web()
		{
			System.AppDomain domain = System.AppDomain.CurrentDomain;
			domain.SetData(".appPath", domain.BaseDirectory.TrimEnd('/') + "/");
			domain.SetData(".appVPath", "/");
			domain.SetData(".appId", "SiteNote.Tests");
			domain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
			domain.SetData(".hostingVirtualPath", "/");
			domain.SetData(".hostingInstallDir", Path.GetDirectoryName(typeof(HttpRuntime).Assembly.Location));
		}

		public static HttpContext Request(string path, string query = "", HttpSessionStateContainer session = null, TextWriter output = null)
		{
			// SimpleWorkerRequest takes the page relative to the application path, hence the
			// trimmed slash. By default, output goes to a StringWriter that nothing reads.
			HttpContext context = new HttpContext(new SimpleWorkerRequest(path.TrimStart('/'), query, output ?? new StringWriter()));
			HttpContext.Current = context;
			context.Application["ApplicationPath"] = "/";
			// Pass the same container to later calls to keep session values across requests.
			// Otherwise each request gets a fresh in-process session with a 20-minute timeout.
			SessionStateUtility.AddHttpSessionStateToContext(context, session ?? new HttpSessionStateContainer("session", new SessionStateItemCollection(),
				new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
			return context;
		}
	}
}
