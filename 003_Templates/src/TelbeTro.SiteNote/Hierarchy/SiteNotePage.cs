using System.Web;
using System.Web.UI;
using TelbeTro.SiteNote.Components;

namespace TelbeTro.SiteNote.Hierarchy
{
	/// <summary>
	/// A page of the SiteNote hierarchy. Its ".off.aspx" version is the offline page, shown in edit mode.
	/// </summary>
	public class SiteNotePage : Page
	{
		public enum SiteNoteModeEnum
		{
			View,
			Edit
		}

		private SiteNotePageInfo siteNotePageInfo;

		/// <summary>The hierarchy's entry for this page (for a request, the entry of its path).</summary>
		public SiteNotePageInfo SiteNotePageInfo
		{
			get
			{
				// Looked up on first read only. An entry set before that is kept and never
				// replaced.
				if (siteNotePageInfo == null && HttpContext.Current != null)
					siteNotePageInfo = Settings._settings.HierarchyProvider.GetPageInfo(HttpContext.Current.Request.Path);
				return siteNotePageInfo;
			}
			set { siteNotePageInfo = value; }
		}

		public SiteNoteModeEnum SiteNoteMode
		{
			get
			{
				// Edit applies only when the entry's path ends with ".off.aspx" in any case. A
				// page with no entry is in View mode.
				return SiteNotePageInfo != null && SiteNotePageInfo.VirtualPath.ToLower().EndsWith(".off.aspx") ? SiteNoteModeEnum.Edit : SiteNoteModeEnum.View;
			}
		}
	}
}
