using System;
using System.Configuration;
using System.IO;
using System.Xml;
using TelbeTro.SiteNote.Components.Videos;
using TelbeTro.SiteNote.Hierarchy;

namespace TelbeTro.SiteNote.Components
{
	/// <summary>
	/// Settings of the SiteNote CMS, read from the siteNote section of the site's web.config:
	/// &lt;siteNote virtualPath="SiteNote" rootPage="Pages" design="Default" secureFileAccess="false"
	///           timeZone="Europe/Brussels" hierarchyFile="App_Data/hierarchy.xml" videosFile="App_Data/videos.xml"&gt;
	///   &lt;htmlEditor stylesheet="a.css,b.css" /&gt;
	/// &lt;/siteNote&gt;
	/// timeZone is an id of the host's time zones ("Romance Standard Time" on Windows, "Europe/Brussels" under Mono);
	/// without it the server's own time zone is used.
	/// </summary>
	public class Settings
	{
		/// <summary>
		/// Null when the siteNote section is absent. Read once, on first use of the class.
		/// </summary>
		public static Settings _settings = (Settings)ConfigurationSettings.GetConfig("siteNote");

		private string virtualPath;
		private string rootPage;
		private string design;
		private bool secureFileAccess;
		private TimeZoneInfo timeZone;
		private HtmlEditorSettings htmlEditor;
		private HierarchyProvider hierarchyProvider;
		private VideoProvider videoProvider;

		/// <summary>
		/// Missing attributes read as "". secureFileAccess is true only for exactly "true". An
		/// unknown non-empty timeZone throws TimeZoneNotFoundException. A missing hierarchyFile or
		/// videosFile gives the base directory itself.
		/// </summary>
		public Settings(XmlNode section)
		{
			virtualPath = Attribute(section, "virtualPath");
			rootPage = Attribute(section, "rootPage");
			design = Attribute(section, "design");
			secureFileAccess = Attribute(section, "secureFileAccess") == "true";
			string zone = Attribute(section, "timeZone");
			timeZone = zone == "" ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(zone);
			// An absent htmlEditor element gives an empty Stylesheet.
			htmlEditor = new HtmlEditorSettings(Attribute(section.SelectSingleNode("htmlEditor"), "stylesheet"));
			hierarchyProvider = new HierarchyProvider(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Attribute(section, "hierarchyFile")));
			videoProvider = new VideoProvider(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Attribute(section, "videosFile")));
		}

		/// <summary>
		/// Never returns null: a missing node or attribute both give "".
		/// </summary>
		private static string Attribute(XmlNode node, string name)
		{
			XmlNode attribute = node == null ? null : node.Attributes.GetNamedItem(name);
			return attribute == null ? "" : attribute.Value;
		}

		public string VirtualPath
		{
			get { return virtualPath; }
		}
		public string RootPage
		{
			get { return rootPage; }
		}
		public string Design
		{
			get { return design; }
		}
		public bool SecureFileAccess
		{
			get { return secureFileAccess; }
		}
		public TimeZoneInfo TimeZone
		{
			get { return timeZone; }
		}
		public HtmlEditorSettings HtmlEditor
		{
			get { return htmlEditor; }
		}
		public HierarchyProvider HierarchyProvider
		{
			get { return hierarchyProvider; }
		}
		public VideoProvider VideoProvider
		{
			get { return videoProvider; }
		}
	}

	public class HtmlEditorSettings
	{
		private string stylesheet;

		public HtmlEditorSettings(string stylesheet)
		{
			this.stylesheet = stylesheet;
		}

		/// <summary>Comma separated stylesheets of the HTML editor.</summary>
		public string Stylesheet
		{
			get { return stylesheet; }
		}
	}

	internal class ConfigurationHandler : IConfigurationSectionHandler
	{
		public object Create(object parent, object configContext, XmlNode section)
		{
			return new Settings(section);
		}
	}
}
