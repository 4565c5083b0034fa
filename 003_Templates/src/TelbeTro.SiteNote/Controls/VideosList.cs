/*
 * Renders a ul of the videos in the data file. Each video becomes an li holding a link to "?v="
 * plus its URL-encoded number, with its title HTML-encoded as the link text.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TelbeTro.SiteNote.Components;
using TelbeTro.SiteNote.Components.Videos;

namespace TelbeTro.SiteNote.Controls
{
	/// <summary>The site's videos, each a link to its page (?v=its number).</summary>
	public class VideosList : WebControl
	{
		public VideosList() : base(HtmlTextWriterTag.Ul)
		{
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			// Passing null reads the data file anew on each render.
			foreach (Video video in Settings._settings.VideoProvider.GetVideos(null))
			{
				writer.RenderBeginTag(HtmlTextWriterTag.Li);
				writer.AddAttribute(HtmlTextWriterAttribute.Href, "?v=" + HttpUtility.UrlEncode(video.YtNumero));
				writer.RenderBeginTag(HtmlTextWriterTag.A);
				writer.WriteEncodedText(video.Title);
				writer.RenderEndTag();
				writer.RenderEndTag();
			}
		}
	}
}
