/*
 * Configuration section handler that turns the error label section's XML into a Settings object
 * that lists the label files.
 */
using System.Configuration;
using System.Xml;

namespace TelbeTro.Suite.Core.Utils.Error.Configuration
{
	internal class ConfigurationHandler : IConfigurationSectionHandler
	{
		internal ConfigurationHandler()
		{
		}

		public object Create(object parent, object configContext, XmlNode section)
		{
			return new Settings(section);
		}
	}
}
