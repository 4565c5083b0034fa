/*
 * Reads the error label configuration: an optional directory attribute on the section, and one
 * child element per file, each with a value attribute. Each file path is built as the directory, a
 * slash and the value.
 */
using System.Xml;
using System.Configuration;
using System.Collections;

namespace TelbeTro.Suite.Core.Utils.Error.Configuration
{
	public class Settings
	{
		private ArrayList files;

		public Settings(XmlNode section)
		{
			string rootDir="";
			// If the directory attribute is missing, the directory stays empty, so a value
			// "labels.xml" becomes "/labels.xml".
			try {
				rootDir = section.Attributes.GetNamedItem("directory").Value;
			} catch {}
			files = new ArrayList();
			foreach(XmlNode node in section.ChildNodes) 
			{
				// Comments and text nodes are skipped; a child element with no value attribute
				// throws.
				if (node is XmlElement)
					files.Add(rootDir + "/" + node.Attributes.GetNamedItem("value").Value);
			}
		}

		/// -----------------------------------------------------------------------------
		/// <summary>
		/// Gets setting values for the Errors Codes
		/// </summary>
		/// <returns>Settings</returns>
		/// -----------------------------------------------------------------------------
		internal static Settings _settings = (Settings)ConfigurationSettings.GetConfig(Constants.ErrorLabelSection);

		public ArrayList Files
		{
			get {return files;}
		}
	}
}
