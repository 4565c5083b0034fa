using System; 
using System.Web; 
using System.Web.UI; 
using System.ComponentModel.Design; 
using System.Web.Management; 
using System.Web.UI.WebControls; 
using System.Web.Caching;
using TelbeTro.SiteNote.Hierarchy;

namespace TelbeTro.SiteNote.Web.Controls
{
	/// <summary>
	/// Shows who last updated the current page and when.
	/// </summary>
	public class PageLastUpdatedControl : WebControl
	{
		/// <summary>
		///	Initialize a new instance of the PageLastUpdatedControl class.
		/// </summary>
		public PageLastUpdatedControl()
		{
		}


		/// <summary>
		/// Renders the last update information of the current page.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{

			// Only a SiteNotePage has a hierarchy entry to report on, so on any other page this
			// control renders nothing.
			if (this.Page is SiteNotePage)
			{
				SiteNotePage p = (SiteNotePage)this.Page;

				Infos infos = p.SiteNotePageInfo.Infos;
				
				// The author's name is HTML-encoded. In edit mode (an ".off.aspx" page) the date
				// shown is LastPublishOn, otherwise it is LastModifiedOn.
				writer.Write(String.Format("<div class=\"PageLastUpdated\"><span>Last updated by {0} on {1}</span></div>",
					HttpUtility.HtmlEncode(Convert.ToString(infos.LastModifiedBy)),
					p.SiteNoteMode == SiteNotePage.SiteNoteModeEnum.Edit ? infos.LastPublishOn.ToShortDateString() : infos.LastModifiedOn.ToShortDateString()));
			}

		}

	}
}
