using System.Web.UI.WebControls.WebParts;

namespace TelbeTro.SiteNote.Contents
{
	/// <summary>Manages the web parts of a SiteNote page.</summary>
	public class SiteNoteContentManager : WebPartManager
	{
	}

	/// <summary>A block of contents of a SiteNote page.</summary>
	public class SiteNoteBlocContent : WebPartZone
	{
	}

	/// <summary>An editable XML content.</summary>
	public class XmlEditor : WebPart
	{
	}

	/// <summary>The zone where contents are edited.</summary>
	public class SiteNoteEditorZone : EditorZone
	{
	}

	/// <summary>The contents that can be added to a page.</summary>
	public class SiteNoteAllowedContents : CatalogZone
	{
	}
}
