// Stand-in for the AjaxControlToolkit's Rating control, which is not served here:
// renders its stars; a click on a star posts back and raises Changed with the chosen rating.
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
	public class RatingEventArgs : EventArgs
	{
		private string tag;

		public RatingEventArgs(string tag)
		{
			this.tag = tag;
		}

		/// <summary>The chosen rating.</summary>
		public string Tag
		{
			get { return tag; }
		}
	}

	public class Rating : WebControl, IPostBackEventHandler
	{
		public event EventHandler<RatingEventArgs> Changed;

		public Rating() : base(HtmlTextWriterTag.Span)
		{
		}

		public int CurrentRating
		{
			get { return ViewState["CurrentRating"] == null ? 0 : (int)ViewState["CurrentRating"]; }
			set { ViewState["CurrentRating"] = value; }
		}

		public int MaxRating
		{
			get { return ViewState["MaxRating"] == null ? 5 : (int)ViewState["MaxRating"]; }
			set { ViewState["MaxRating"] = value; }
		}

		public bool ReadOnly
		{
			get { return ViewState["ReadOnly"] != null && (bool)ViewState["ReadOnly"]; }
			set { ViewState["ReadOnly"] = value; }
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			for (int star = 1; star <= MaxRating; star++)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, star <= CurrentRating ? "ratingStar filledRatingStar" : "ratingStar emptyRatingStar");
				writer.AddAttribute(HtmlTextWriterAttribute.Title, star.ToString(CultureInfo.InvariantCulture));
				if (ReadOnly)
				{
					writer.RenderBeginTag(HtmlTextWriterTag.Span);
				}
				else
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, star.ToString(CultureInfo.InvariantCulture)));
					writer.RenderBeginTag(HtmlTextWriterTag.A);
				}
				writer.Write(star <= CurrentRating ? "&#9733;" : "&#9734;");
				writer.RenderEndTag();
			}
		}

		public void RaisePostBackEvent(string eventArgument)
		{
			if (ReadOnly)
				return;
			CurrentRating = int.Parse(eventArgument, CultureInfo.InvariantCulture);
			if (Changed != null)
				Changed(this, new RatingEventArgs(eventArgument));
		}
	}
}
