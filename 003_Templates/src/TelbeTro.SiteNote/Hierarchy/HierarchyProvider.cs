using System;
using System.Collections;
using System.Globalization;
using System.Web;
using System.Xml;
using TelbeTro.SiteNote.Components;

namespace TelbeTro.SiteNote.Hierarchy
{
	/// <summary>
	/// The site's published pages, listed in one XML data file:
	/// &lt;hierarchy&gt;&lt;page path="/Default.aspx" title=".." keywords=".." description=".."
	///   lastModifiedBy=".." lastModifiedOn="2026-11-02" lastPublishOn="2026-11-03" /&gt;&lt;/hierarchy&gt;
	/// Paths are relative to the application. Each page's offline version is its ".off.aspx" path.
	/// </summary>
	public class HierarchyProvider
	{
		/// <summary>
		/// Paths are matched case-insensitively. If the file lists a path twice, the later entry
		/// wins.
		/// </summary>
		private Hashtable pages = new Hashtable(StringComparer.OrdinalIgnoreCase);

		public HierarchyProvider(string file)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			foreach (XmlElement page in doc.SelectNodes("hierarchy/page"))
				pages[page.GetAttribute("path")] = new SiteNotePageInfo(page.GetAttribute("path"), page.GetAttribute("title"), page.GetAttribute("keywords"), page.GetAttribute("description"),
					new Infos(page.GetAttribute("lastModifiedBy"), Date(page, "lastModifiedOn"), Date(page, "lastPublishOn")));
		}

		private static DateTime Date(XmlElement page, string name)
		{
			// A missing attribute gives DateTime.MinValue. Present values are parsed with the
			// invariant culture.
			return page.HasAttribute(name) ? DateTime.Parse(page.GetAttribute(name), CultureInfo.InvariantCulture) : DateTime.MinValue;
		}

		private static string Relative(string path)
		{
			// The query string is ignored, so "/site/Default.aspx?x=1" and "/site/Default.aspx"
			// find the same entry.
			path = path.Split('?')[0];
			string applicationPath = HttpContext.Current == null ? null : Utils._ApplicationPath;
			// With application path "/site/", "/site/Default.aspx" becomes "/Default.aspx".
			// Outside a request the path is left as it is.
			if (applicationPath != null && path.StartsWith(applicationPath, StringComparison.OrdinalIgnoreCase))
				path = "/" + path.Substring(applicationPath.Length);
			return path;
		}

		/// <summary>The page listed at a path (a published page), or null.</summary>
		public SiteNotePage GetPageWithPath(string path)
		{
			// Each call returns a new page object that shares the same entry.
			SiteNotePageInfo info = (SiteNotePageInfo)pages[Relative(path)];
			if (info == null)
				return null;
			SiteNotePage page = new SiteNotePage();
			page.SiteNotePageInfo = info;
			return page;
		}

		/// <summary>The entry of a requested path; an offline path gets its online page's entry under its own path.</summary>
		internal SiteNotePageInfo GetPageInfo(string path)
		{
			path = Relative(path);
			SiteNotePageInfo info = (SiteNotePageInfo)pages[path];
			if (info == null && path.ToLower().EndsWith(".off.aspx"))
			{
				// "/Default.off.aspx" is looked up as "/Default.aspx" (".off.aspx" is 9
				// characters). The copy keeps the offline path, and that path is what makes
				// SiteNoteMode report Edit.
				SiteNotePageInfo online = (SiteNotePageInfo)pages[path.Substring(0, path.Length - ".off.aspx".Length) + ".aspx"];
				if (online != null)
					info = new SiteNotePageInfo(path, online.Title, online.Keywords, online.Description, online.Infos);
			}
			return info;
		}
	}
}
