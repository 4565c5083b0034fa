/*
 * Code-behind for a video view control that reads the video identifier from the "v" query-string
 * parameter and looks the video up through the configured video provider. It exposes the video's
 * fields as display strings, with fallbacks when no parameter is given. A rating control stores
 * one vote through rating_Changed, and the pre-render step locks it after a postback that carries
 * a rating.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using TelbeTro.SiteNote.Components.Videos;
using TelbeTro.SiteNote.Components;

public partial class Controls_Videos : System.Web.UI.UserControl
{
    protected System.Web.UI.WebControls.LinkButton btnVues;
    protected System.Web.UI.WebControls.LinkButton btnCotees;
    protected System.Web.UI.WebControls.LinkButton btnRecentes;
    protected TelbeTro.SiteNote.Controls.VideosList VideoList;
    protected AjaxControlToolkit.Rating Rating;
    protected TelbeTro.SiteNote.Controls.CommentsList CommentsList;

    /// <summary>
    /// On a postback where the rating control already holds a value above zero, locking it keeps
    /// the same page from casting a further vote.
    /// </summary>
    protected void Page_PreRender(object sender, EventArgs e)
    {
        if (this.Page.IsPostBack)
        {
            if (this.Rating.CurrentRating > 0)
            {
                this.Rating.ReadOnly = true;
            }
        }
    }

    public string VideoID
    {
        get
        {
            if (this.currentVideo == null)
            {
                return "";
            }
            return this.currentVideo.Thumb;
        }
    }
    public string UserName
    {
        get
        {
            if (this.currentVideo == null)
            {
                return "Inconnu";
            }
            return this.currentVideo.UserName;
        }
    }

    public string UserEmail
    {
        get
        {
            if (this.currentVideo == null)
            {
                return "";
            }
            return this.currentVideo.UserEmail;
        }
    }
    public string NbCotations
    {
        get
        {
            if (this.currentVideo == null)
            {
                return "0";
            }
            return this.currentVideo.NbCotation.ToString();
        }
    }
    public string Cotation
    {
        get
        {
            if (this.currentVideo == null || this.currentVideo.NbCotation <= 0)
            {
                return "0";
            }
            // Average per vote, doubled, then rounded to one decimal with banker's rounding; the
            // decimal cast comes after the division, so the division uses the operands' own types.
            // Example: Cotation 12 over NbCotation 4 gives 3, doubled to 6, shown as "6". The
            // NbCotation check above avoids dividing by zero.
            return Math.Round((decimal)(this.currentVideo.Cotation / this.currentVideo.NbCotation * 2), 1, MidpointRounding.ToEven).ToString();

        }
    }

    /// <summary>
    /// Not cached: every access, including each getter above, queries the provider again with the
    /// raw "v" value; it returns null only when the parameter is absent.
    /// </summary>
    public Video currentVideo
    {
        get
        {
            if (HttpContext.Current.Request.QueryString["v"] == null)
            {
                return null;
            }

            return TelbeTro.SiteNote.Components.Settings._settings.VideoProvider.GetVideoByYtNumero(HttpContext.Current.Request.QueryString["v"], null);
        }
    }

    public void rating_Changed(object sender, AjaxControlToolkit.RatingEventArgs e)
    {
        if (this.currentVideo != null)
        {
            // A read-only control means a vote was already stored from this control, so the
            // provider is called once before the lock is set.
            if (!((AjaxControlToolkit.Rating)sender).ReadOnly)
            {
                TelbeTro.SiteNote.Components.Settings._settings.VideoProvider.AddCotation(this.currentVideo.Id, ((AjaxControlToolkit.Rating)sender).CurrentRating, null);
                ((AjaxControlToolkit.Rating)sender).ReadOnly = true;

            }
        }
    }
}
