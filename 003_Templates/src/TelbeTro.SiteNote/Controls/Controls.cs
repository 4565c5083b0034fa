using System.Web.UI.WebControls;

namespace TelbeTro.SiteNote.Controls
{
	/// <summary>The SiteNote toolbar.</summary>
	public class Toolbar : WebControl
	{
	}

	/// <summary>A content shared between pages.</summary>
	public class SharedContent : WebControl
	{
	}
}
