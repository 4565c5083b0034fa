/*
 * Reads service entries from the telbetroSuiteServices configuration section into a table keyed by
 * service name, where case does not matter. The shared _settings instance is loaded once and used
 * to look services up by name.
 */
using System.Xml;
using System.Collections;
using System.Configuration;
using System.Security.Permissions;

namespace TelbeTro.Suite.Core.Utils.Remoting
{
	/// <summary>
	/// Summary description for ServicesSettings.
	/// </summary>
	/// 
	public class ServicesSettings
	{
		private Hashtable services;
				
		internal static ServicesSettings _settings=(ServicesSettings)ConfigurationSettings.GetConfig("telbetroSuiteServices");

        public ServicesSettings(XmlNode section)
		{
			services = new Hashtable(CaseInsensitiveHashCodeProvider.Default ,CaseInsensitiveComparer.Default  );

			ServiceInfo service;
			foreach (XmlNode child in section.ChildNodes)
			{
				service = new ServiceInfo(child);
				// Hashtable.Add throws on a repeated name, including names that differ only in
				// case.
				services.Add(service.Name , service  );
			}				
		}
        public ServiceInfo this[string serviceName]
        {
            // An unknown name returns null.
            get { return (ServiceInfo) services[serviceName]; }
        }
	}//end of class
}//end of namespace
