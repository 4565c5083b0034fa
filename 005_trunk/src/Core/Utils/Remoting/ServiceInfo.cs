using System.Xml;

namespace TelbeTro.Suite.Core.Utils.Remoting
{
	/// <summary>
	/// One service of the telbetroSuiteServices section:
	/// &lt;service name="..." type="Type, Assembly" url="tcp://..."/&gt;
	/// </summary>
	public class ServiceInfo
	{
		private string name;
		private string type;
		private string url;

		public ServiceInfo(XmlNode node)
		{
			name = node.Attributes.GetNamedItem("name").Value;
			type = node.Attributes.GetNamedItem("type").Value;
			url = node.Attributes.GetNamedItem("url").Value;
		}

		public string Name
		{
			get { return name; }
		}
		public string Type
		{
			get { return type; }
		}
		public string Url
		{
			get { return url; }
		}
	}//end of class
}//end of namespace
