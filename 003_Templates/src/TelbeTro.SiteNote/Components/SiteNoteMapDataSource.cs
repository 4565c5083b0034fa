using System.Web.UI.WebControls;

namespace TelbeTro.SiteNote.Components
{
	/// <summary>The site map of the SiteNote hierarchy.</summary>
	public class SiteNoteMapDataSource : SiteMapDataSource
	{
	}
}
