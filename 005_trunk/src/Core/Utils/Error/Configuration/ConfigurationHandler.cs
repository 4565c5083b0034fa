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
			Settings settings = new TelbeTro.Suite.Core.Utils.Error.Configuration.Settings(section);
			
			return settings;
		}
	}
}
