/*
 * Holds one hierarchy page's entry as read-only values: path, title, keywords, description, and an
 * Infos giving who last modified the page and when it was modified and published. Both types only
 * store what their constructors receive.
 */
using System;

namespace TelbeTro.SiteNote.Hierarchy
{
	public class SiteNotePageInfo
	{
		/// <summary>
		/// For an offline request, HierarchyProvider builds an entry whose path ends in ".off.aspx"
		/// while the other values come from the online page. SiteNotePage chooses edit mode from
		/// this path.
		/// </summary>
		private string virtualPath;
		private string title;
		private string keywords;
		private string description;
		private Infos infos;

		public SiteNotePageInfo(string virtualPath, string title, string keywords, string description, Infos infos)
		{
			// No argument is checked, and nulls are stored as given.
			this.virtualPath = virtualPath;
			this.title = title;
			this.keywords = keywords;
			this.description = description;
			this.infos = infos;
		}

		public string VirtualPath
		{
			get { return virtualPath; }
		}
		public string Title
		{
			get { return title; }
		}
		public string Keywords
		{
			get { return keywords; }
		}
		public string Description
		{
			get { return description; }
		}
		public Infos Infos
		{
			get { return infos; }
		}
	}

	/// <summary>Who last modified a page, and when it was last modified and published.</summary>
	public class Infos
	{
		private string lastModifiedBy;
		/// <summary>
		/// When HierarchyProvider reads the entry, a missing lastModifiedOn or lastPublishOn
		/// attribute arrives here as DateTime.MinValue.
		/// </summary>
		private DateTime lastModifiedOn;
		private DateTime lastPublishOn;

		public Infos(string lastModifiedBy, DateTime lastModifiedOn, DateTime lastPublishOn)
		{
			this.lastModifiedBy = lastModifiedBy;
			this.lastModifiedOn = lastModifiedOn;
			this.lastPublishOn = lastPublishOn;
		}

		public string LastModifiedBy
		{
			get { return lastModifiedBy; }
		}
		public DateTime LastModifiedOn
		{
			get { return lastModifiedOn; }
		}
		public DateTime LastPublishOn
		{
			get { return lastPublishOn; }
		}
	}
}
