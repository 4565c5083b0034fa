using System.Xml;
using System.Security.Permissions;
using System.Configuration;

namespace TelbeTro.Suite.Core.Utils.Remoting
{
    /// <summary>
    /// Summary description for ConfigurationHandler.
    /// </summary>
    internal class ConfigurationHandler: IConfigurationSectionHandler
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        internal ConfigurationHandler()
        { 
        }
        /// <summary>
        /// Interface implementation. Creates a new settings object and loads
        /// the data from the configuration file.
        /// </summary>
        public object Create(object parent, object configContext, XmlNode section)
        {
            // parent and configContext are ignored, so each section is read on its own and never
            // merged with a parent section's settings.
            return new ServicesSettings(section);
        }
    }
}
