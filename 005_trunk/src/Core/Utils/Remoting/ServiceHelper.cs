using System;
using System.Threading;
using System.Collections;
using System.Security.Permissions;

namespace TelbeTro.Suite.Core.Utils.Remoting
{
	/// <summary>
	/// Summary description for ServiceHelper.
	/// </summary>
	public class ServiceHelper
	{
		private static Hashtable _services;
		static ServiceHelper()
		{ 
			// Service names match regardless of case, so "Orders" and "orders" share one cached
			// proxy.
			_services = new Hashtable( CaseInsensitiveHashCodeProvider.Default ,CaseInsensitiveComparer.Default );
		}
/// <summary>
/// _InvalidateService
/// </summary>
/// <param name="serviceName"></param>
		public static void _InvalidateService( string serviceName )
		{
			// Removing the entry makes the next _GetManager call build a new proxy from the
			// settings.
			Monitor.Enter(_services);
			try
			{
				if (_services.ContainsKey(serviceName) )
					_services.Remove(serviceName);
			}
			finally
			{
				Monitor.Exit(_services );
			}
		}
/// <summary>
/// _GetManager
/// </summary>
/// <param name="serviceName"></param>		
/// <returns></returns>
		public static object _GetManager( string serviceName ) 
		{ 
            // Fast path without the lock. The second check under the lock stops two threads from
            // both calling Add for the same name, which would throw.
            if (_services.ContainsKey(serviceName))
				return _services[serviceName]; 
			else
			{	
				Monitor.Enter(_services);
				try
				{
					//
					// Once we have locked it, we will test again
					//
					if (_services.ContainsKey(serviceName))
						return _services[serviceName]; 
					//
					// Continue in our business
					//
										
					ServiceInfo info = ServicesSettings._settings[serviceName];
					// Returns null when the name is not configured, the type cannot be resolved,
					// or proxy creation throws. Failures are not cached, so a later call retries.
					if (info != null)
					{
						try
						{
							//
							// Must use Type.GetType because the parameter is a 
							// string
							//
							Type type = Type.GetType(info.Type); 
							if (type != null)
							{
								object manager = RemotingHelper._GetObject( type , info.Url );
								_services.Add(serviceName , manager);
								return manager;
							}
						}
						catch (Exception e)
						{
							System.Diagnostics.Trace.WriteLine("ServiceHelper Exception : " + serviceName + " - " + e.Message + "\n" + e.StackTrace);
						}
					}
				}
				finally
				{
					Monitor.Exit(_services);
				}
			}
			return null;
		}//end of method


	}//end of class
}//end of namespace
