using System;
using System.IO;
using System.Web;
using System.Web.UI;
using TelbeTro.SiteNote.Components;

namespace TelbeTro.SiteNote.WWW
{
	/// <summary>
	/// Sends an attachment, a file of a page's Persist folder: GetFile.aspx?uri=:&lt;virtual path&gt;[&amp;attachment=true].
	/// With SecureFileAccess the stored file carries a ".resx" suffix, which the site never serves itself.
	/// </summary>
	public class GetFile : Page
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// A missing uri becomes "", which is then answered with 404.
			string uri = Request.QueryString["uri"] ?? "";
			// The leading ":" of the uri parameter is dropped before the path is mapped.
			if (uri.StartsWith(":"))
				uri = uri.Substring(1);
			// With SecureFileAccess, "a/Persist/x.pdf" is read from "a/Persist/x.pdf.resx" on
			// disk.
			string file = Server.MapPath(uri) + (Settings._settings.SecureFileAccess ? ".resx" : "");
			// The file must exist and its immediate folder must be named exactly "Persist"
			// (case-sensitive). Anything else is answered with 404.
			if (uri == "" || !File.Exists(file) || Path.GetFileName(Path.GetDirectoryName(file)) != "Persist")
			{
				Response.StatusCode = 404;
				return;
			}
			// The name is taken from the uri without ".resx", so the MIME type and download name
			// match the real file.
			string name = Path.GetFileName(uri);
			Response.ContentType = MimeMapping.GetMimeMapping(name);
			// Only the exact value "true" sends the file as a download.
			if (Request.QueryString["attachment"] == "true")
				Response.AddHeader("Content-Disposition", "attachment; filename=\"" + name + "\"");
			Response.BinaryWrite(File.ReadAllBytes(file));
		}
	}
}
