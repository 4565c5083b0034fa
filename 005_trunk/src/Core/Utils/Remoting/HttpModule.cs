/*
 * Lets an ASP.NET application configure .NET Remoting from its own root web.config, and stores the
 * application path with a trailing '/' in application state. Each step first checks application
 * state, so later Init calls skip work that is already done.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Runtime.Remoting;

namespace TelbeTro.Suite.Core.Utils.Remoting
{
	/// <summary>
	/// Summary description for Remoting.
	/// </summary>
	public class HttpModule : IHttpModule
	{
		public HttpModule()
		{
		}

		public void Init (HttpApplication context )
		{
            if (HttpContext.Current.Application["ApplicationPath"] == null)
            {
                string path = HttpContext.Current.Request.ApplicationPath;
                // For example, '/Suite' becomes '/Suite/', while the root '/' stays as it is.
                if (!path.EndsWith("/"))
                    path += "/";
                HttpContext.Current.Application.Add("ApplicationPath", path);
            }

			System.Web.HttpContext.Current.Application.Lock();
			try
			{
				if ( System.Web.HttpContext.Current.Application["RemotingConfiguration"] == null )
				{
					string 	filename = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "web.config";

					RemotingConfiguration.Configure( filename );
					System.Web.HttpContext.Current.Application.Add("RemotingConfiguration" , true  );
				}
			}
			finally
			{
				System.Web.HttpContext.Current.Application.UnLock();
			}

		}

		public void Dispose()
		{
		}

	}
}
