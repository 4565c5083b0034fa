/*
 * Attaches Security Manager principals to ASP.NET requests and sets the request language and
 * culture. On AuthenticateRequest it resolves a UserPrincipal from a cached anonymous principal, a
 * principalID ticket, the Forms name read as a Guid, or the Active Directory name. It sets that
 * principal on HttpContext.User and Thread.CurrentPrincipal and loads the matching User to read
 * its Language. Failed manager calls invalidate the service through ServiceHelper. When no user is
 * resolved, the request ends with 401, or it is redirected to the login page when the Forms
 * identity is unusable.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.SessionState;
using System.Security.Principal;
using System.Threading;
using System.Globalization;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using TelbeTro.Suite.Core.Utils.Remoting;
using TelbeTro.Suite.Core.Security.API.Configuration;

namespace TelbeTro.Suite.Core.Security.API.WWW
{
	/// <summary>
	/// This class is an HttpModule integrating the Security Manager
	/// with ASP.NET. This HttpModule must be declared in the Web.Config
	/// of the web site using the Security Manager.
	/// </summary>
	public class HttpModule : IHttpModule
	{
		public HttpModule()
		{}

		/// <summary>
		/// Runs after authentication and copies the session's "UserLanguage" into
		/// HttpContext.Items, replacing the profile language set earlier; cultures are reset only
		/// when Settings._SetCulture is true.
		/// </summary>
		protected void Application_AcquireRequestState(Object sender, EventArgs e)
		{
			HttpContext.Current.Trace.Write("Security HttpModule acquire request state");
			if (HttpContext.Current.Session != null)
				if (HttpContext.Current.Session["UserLanguage"] != null)
				{
					HttpContext.Current.Items["UserLanguage"] = HttpContext.Current.Session["UserLanguage"];
					if (Settings._SetCulture)
					{
						try
						{
							Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture((String)HttpContext.Current.Items["UserLanguage"]);
						}
						catch (Exception)
						{
							// CreateSpecificCulture throws for a name it does not recognize, so an
							// unusable language falls back to en-US; the UI culture then follows
							// whichever culture was set.
							Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
						}
						Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
					}
				}
		}

		private void Application_OnAuthenticateRequest(Object sender, EventArgs Details)
		{
			HttpContext.Current.Trace.Write("Security HttpModule authenticate request");
			String applicationPath = (String)HttpContext.Current.Application["ApplicationPath"];
			String path = HttpContext.Current.Request.Url.AbsolutePath;
			// The application path prefix is removed case-insensitively, e.g. application path
			// "/App" and URL path "/app/Default.aspx" leave "/Default.aspx".
			if (path.ToLower().StartsWith(applicationPath.ToLower()))
				path = path.Substring(applicationPath.Length);

			Principal.UserPrincipal principal;
			User user;
			ISecurityManager manager;

			// Paths containing "_vti" or ending in ".tmp" or ".axd" skip this handler entirely,
			// leaving the request's existing user untouched.
			if (path.ToLower().IndexOf("_vti") != -1 || path.ToLower().EndsWith(".tmp") || path.ToLower().EndsWith(".axd"))
			{
				applicationPath = null;
				path = null;
				user = null;
				manager = null;
				principal = null;
				return;
			}

			manager = (ISecurityManager)ServiceHelper._GetManager(Settings._ServiceName);
			// Without a manager no principal can be built, so the request ends at once with 401
			// and no body.
			if (manager == null)
			{
				HttpContext.Current.Response.StatusCode = 401;
				HttpContext.Current.Response.SuppressContent = true;
				HttpContext.Current.Response.End();
				applicationPath = null;
				path = null;
				user = null;
				manager = null;
				principal = null;
				return;
			}

			principal = null;
			user = null;

			Boolean error = true;

			if (!HttpContext.Current.Request.IsAuthenticated)
			{
				try
				{
					// The anonymous principal is cached with a 10-minute sliding expiration; while
					// it is cached, this lookup succeeds first and the principalID parameter is
					// not read.
					principal = (Principal.UserPrincipal)HttpContext.Current.Cache.Get("SecurityPrincipal_Anonymous");
					if (principal == null)
					{
						try
						{
							// principalID carries the site's Forms ticket of a user, as the Forms cookie does
							if (HttpContext.Current.Request["principalID"] != null)
							{
								// An expired ticket is ignored; the ticket name must parse as a
								// Guid, or new Guid throws into the catch below.
								FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(HttpContext.Current.Request["principalID"]);
								if (ticket != null && !ticket.Expired)
									principal = manager.AuthenticateUser(new Guid(ticket.Name));
							}
							// Only the anonymous principal is added to the cache; a principal
							// found from the ticket is used for this request alone.
							if (principal == null)
							{
								principal = manager.GetAnonymousUser();
								HttpContext.Current.Cache.Add("SecurityPrincipal_Anonymous", principal, null, DateTime.MaxValue, TimeSpan.FromMinutes(10), CacheItemPriority.Normal, null);
							}
						}
						catch (Exception e)
						{
							System.Diagnostics.Trace.WriteLine("Security HttpModule Exception : " + e.Message + "\n" + e.StackTrace);
							ServiceHelper._InvalidateService(Settings._ServiceName);
							principal = null;
							user = null;
							error = true;
						}
					}
					if (principal != null)
					{
						HttpContext.Current.User = principal;
						Thread.CurrentPrincipal = principal;
						// User objects are cached per identity Id under "SecurityUser_" plus the
						// Guid, also with a 10-minute sliding expiration.
						user = (User)HttpContext.Current.Cache.Get("SecurityUser_" + ((Principal.UserIdentity)principal.Identity).Id.ToString());
						if (user == null)
						{
							try
							{
								user = manager.GetUser(((Principal.UserIdentity)principal.Identity).Id);
								HttpContext.Current.Cache.Add("SecurityUser_" + ((Principal.UserIdentity)principal.Identity).Id.ToString(), user, null, DateTime.MaxValue, TimeSpan.FromMinutes(10), CacheItemPriority.Normal, null);
							}
							catch (Exception e)
							{
								System.Diagnostics.Trace.WriteLine("Security HttpModule Exception : " + e.Message + "\n" + e.StackTrace);
								ServiceHelper._InvalidateService(Settings._ServiceName);
								principal = null;
								user = null;
								error = true;
							}
						}
						if (user != null)
						{
							// A missing or empty Language falls back to "en"; error is cleared
							// only once a User has been found, so a principal without a User still
							// ends in 401.
							if (user["Language"] != null && user["Language"] != "")
								HttpContext.Current.Items["UserLanguage"] = user["Language"];
							else
								HttpContext.Current.Items["UserLanguage"] = "en";
							if (Settings._SetCulture)
							{
								try
								{
									Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture((String)HttpContext.Current.Items["UserLanguage"]);
								}
								catch (Exception)
								{
									Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
								}
								Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
							}
							error = false;
						}
					}
				}
				catch (Exception e)
				{
					System.Diagnostics.Trace.WriteLine("Security HttpModule Exception : " + e.Message + "\n" + e.StackTrace);
					principal = null;
					user = null;
					error = true;
				}
			}
			else
			{
				// With Forms authentication the authenticated name must be the user's Guid; a name
				// that does not parse signs the user out and redirects to the login page, and
				// Response.Redirect ends the request there.
				if (!Settings._UseActiveDirectory)
				{
					Guid id = Guid.Empty;
					try
					{
						id = new Guid(HttpContext.Current.User.Identity.Name);
					}
					catch
					{
						System.Diagnostics.Trace.WriteLine("Security Application_AuthenticateRequest SignOut");
						FormsAuthentication.SignOut();
						applicationPath = (String)HttpContext.Current.Application["ApplicationPath"];
						HttpContext.Current.Response.Redirect(applicationPath + Settings._LoginPage);
					}
					try
					{
						principal = manager.AuthenticateUser(id);
					}
					catch (Exception e)
					{
						System.Diagnostics.Trace.WriteLine("Security HttpModule Exception : " + e.Message + "\n" + e.StackTrace);
						ServiceHelper._InvalidateService(Settings._ServiceName);
						HttpContext.Current.Response.StatusCode = 401;
						HttpContext.Current.Response.SuppressContent = true;
						HttpContext.Current.Response.End();
						applicationPath = null;
						path = null;
						user = null;
						manager = null;
						principal = null;
						return;
					}
					// When AuthenticateUser returns null, the user is signed out and redirected to
					// the login page instead of receiving 401.
					if (principal == null)
					{
						System.Diagnostics.Trace.WriteLine("SecurityManager SignOut");
						FormsAuthentication.SignOut();
						applicationPath = (String)HttpContext.Current.Application["ApplicationPath"];
						HttpContext.Current.Response.Redirect(applicationPath + Settings._LoginPage);
						applicationPath = null;
						path = null;
						user = null;
						manager = null;
						principal = null;
						return;
					}
				}
				else
				{
					try
					{
						// With Active Directory the authenticated name is passed unchanged; a
						// failure here only invalidates the service, so principal stays null and
						// the request ends in 401 below.
						principal = manager.AuthenticateUser(HttpContext.Current.User.Identity.Name);
					}
					catch (Exception e)
					{
						System.Diagnostics.Trace.WriteLine("Security HttpModule Exception : " + e.Message + "\n" + e.StackTrace);
						ServiceHelper._InvalidateService(Settings._ServiceName);
					}
				}
				if (principal != null)
				{
					HttpContext.Current.User = principal;
					Thread.CurrentPrincipal = principal;
					try
					{
						// Unlike the anonymous branch, the User is looked up by the identity name,
						// and on every request, with no caching.
						user = manager.GetUser(principal.Identity.Name);
					}
					catch (Exception e)
					{
						System.Diagnostics.Trace.WriteLine("Security HttpModule Exception : " + e.Message + "\n" + e.StackTrace);
						ServiceHelper._InvalidateService(Settings._ServiceName);
						principal = null;
						user = null;
						error = true;
					}
					if (user != null)
					{
						if (user["Language"] != null && user["Language"] != "")
							HttpContext.Current.Items["UserLanguage"] = user["Language"];
						else
							HttpContext.Current.Items["UserLanguage"] = "en";
						if (Settings._SetCulture)
						{
							try
							{
								Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture((String)HttpContext.Current.Items["UserLanguage"]);
							}
							catch (Exception)
							{
								Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
							}
							Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
						}
						error = false;
					}
				}
			}

			// error starts true and is set to false only where a User was loaded, so every other
			// outcome reaching this point ends the response with 401.
			if (error)
			{
				HttpContext.Current.Response.StatusCode = 401;
				HttpContext.Current.Response.End();
				applicationPath = null;
				path = null;
				user = null;
				manager = null;
				principal = null;
			}
			else
			{
				applicationPath = null;
				path = null;
				user = null;
				manager = null;
				principal = null;
			}
		}

		protected void Application_Error(Object sender, EventArgs e)
		{
		}

		public void Init(HttpApplication context)
		{
			context.Context.Trace.Write("Security HttpModule Initialization");
			context.AcquireRequestState += new EventHandler(Application_AcquireRequestState);
			context.AuthenticateRequest += new EventHandler(Application_OnAuthenticateRequest);
			context.Error += new EventHandler(Application_Error);
		}

		public void Dispose()
		{
		}
	}
}
