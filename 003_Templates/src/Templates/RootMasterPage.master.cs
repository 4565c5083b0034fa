/*
 * Code-behind for the master page of SiteNote pages: it sets the request thread's culture during
 * init, rewrites design-dependent stylesheet links on load, and handles the language switch links.
 * Language state lives in the Language component. LoadResources, LanguageEntry and the GetLanguage
 * helpers read the user's language from it. ChangeLanguage stores a new language and then
 * redirects, either to the matching page in that language or to its root page. The many fields are
 * the master's server controls, from content blocks to editor and catalog zones.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TelbeTro.SiteNote.Components;
using TelbeTro.SiteNote.Hierarchy;
using TelbeTro.SiteNote.Contents;
using System.Security.Cryptography;

/// <summary>
/// Root master page of all sitenote pages
/// </summary>
public partial class Templates_RootMasterPage : System.Web.UI.MasterPage
{
    protected System.Web.UI.HtmlControls.HtmlHead head;
    protected System.Web.UI.HtmlControls.HtmlForm Form_DemoWebsite;
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected TelbeTro.SiteNote.Controls.Toolbar toolbar;
    protected TelbeTro.SiteNote.Contents.SiteNoteContentManager SiteNoteContentManager;
    protected System.Web.UI.WebControls.SiteMapDataSource SiteMapDataSource1;
    protected System.Web.UI.WebControls.SiteMapDataSource SiteMapDataSource3;
    protected System.Web.UI.WebControls.SiteMapDataSource SiteMapDataSource2;
    protected TelbeTro.SiteNote.Components.SiteNoteMapDataSource SiteMapDataSource4;
    protected System.Web.UI.WebControls.SiteMapDataSource SiteMapDataSource5;
    protected TelbeTro.SiteNote.Contents.SiteNoteBlocContent SiteNoteBlocContent_Header;
    protected TelbeTro.SiteNote.Controls.SharedContent SharedContentHeader;
    protected TelbeTro.SiteNote.Contents.SiteNoteBlocContent SiteNoteBlocContent_LeftColumn;
    protected TelbeTro.SiteNote.Controls.SharedContent SharedContentLeftColumn;
    protected TelbeTro.SiteNote.Contents.SiteNoteBlocContent SiteNoteBlocContent_ContentHeader;
    protected TelbeTro.SiteNote.Controls.SharedContent SharedContentContentHeader;
    protected TelbeTro.SiteNote.Contents.SiteNoteEditorZone EditorZone2;
    protected System.Web.UI.WebControls.WebParts.PropertyGridEditorPart PropertyGridEditorPart2;
    protected System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;
    protected TelbeTro.SiteNote.Contents.SiteNoteBlocContent SiteNoteBlocContent_ContentFooter;
    protected TelbeTro.SiteNote.Controls.SharedContent SharedContentContentFooter;
    protected TelbeTro.SiteNote.Contents.SiteNoteBlocContent SiteNoteBlocContent_RightColumn;
    protected TelbeTro.SiteNote.Controls.SharedContent SharedContentRightColumn;
    protected TelbeTro.SiteNote.Contents.SiteNoteBlocContent SiteNoteBlocContent_Footer;
    protected TelbeTro.SiteNote.Controls.SharedContent SharedContentFooter;
    protected TelbeTro.SiteNote.Web.Controls.PageLastUpdatedControl LastUpdated;
    protected TelbeTro.SiteNote.Contents.SiteNoteAllowedContents CatalogZone;
    protected System.Web.UI.WebControls.WebParts.DeclarativeCatalogPart DeclarativeCatalogPart1;
    protected System.Web.UI.WebControls.WebParts.DeclarativeCatalogPart DeclarativeCatalogPart2;
    protected System.Web.UI.WebControls.WebParts.DeclarativeCatalogPart DeclarativeCatalogPart5;
    protected System.Web.UI.WebControls.WebParts.DeclarativeCatalogPart DeclarativeCatalogPart4;
    protected System.Web.UI.WebControls.WebParts.DeclarativeCatalogPart DeclarativeCatalogArticles;

    protected void Page_Load(object sender, EventArgs e)
    {
        //Force reset of style
        foreach (Control ctrl in this.head.Controls)
        {
            if (ctrl is HtmlLink)
            {
                HtmlLink lnk = (HtmlLink)ctrl;
                lnk.Href = lnk.Href.Replace("%CurrentDesign%", Utils.GetCurrentDesign());
            }
        }
    }

    protected override void OnInit(EventArgs e)
    {
        // Culture is set before base.OnInit, so the init of child controls and later resource
        // lookups already run under the chosen culture.
        LoadResources();
        base.OnInit(e);

    }

    public string LanguageEntry
    {
        get
        {
            try
            {
                if (this.Page is SiteNotePage)
                {
                    // A path containing ".off." keeps the same ".off.aspx" form that
                    // ChangeLanguage uses in admin mode. Example: with user language fr-BE, the
                    // result is the application path, then RootPage, then "/fr-BE.off.aspx".
                    if (((SiteNotePage)this.Page).SiteNotePageInfo.VirtualPath.IndexOf(".off.") != -1)
                    {
                        return Utils._ApplicationPath + Settings._settings.RootPage + "/" + Language._GetLanguageUser() + ".off.aspx";
                    }
                    else
                    {
                        return Utils._ApplicationPath + Settings._settings.RootPage + "/" + Language._GetLanguageUser() + ".aspx";
                    }
                }
            }
            catch (Exception) { }

            // Reached for pages that are not SiteNotePage, or when building the path throws, so
            // callers get an empty string rather than an exception.
            return "";
        }
    }
    /// <summary>
    /// Load the language resources
    /// </summary>
    /// <returns></returns>
	private static void LoadResources()
    {
        try
        {

            //Use the user's language, or else the language of the requested page
            try
            {
                // The user's language wins; only when none is set is the culture derived from the
                // requested raw URL.
                if (Language._GetLanguageUser() != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(Language._GetLanguageUser(), true);
                }
                else
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(Language._GetPageLanguage(HttpContext.Current.Request.RawUrl), true);
                }
            }
            catch (Exception)
            {
                // Any failure, such as a null or unknown culture name, falls back to en-US.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US", true);
            }

            // The UI culture mirrors the formatting culture, so resource lookups use the same
            // language.
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
        }
        catch (Exception) { }
    }

    public static string GetLanguage()
    {
        try
        {
            // A null user language throws on ToLower and yields the en-US fallback, which, unlike
            // the normal result, is not lowercased.
            return Language._GetLanguageUser().ToLower();
        }
        catch (Exception)
        {
            return "en-US";
        }
    }
    public static string GetShortLanguage()
    {
        try
        {
            // Takes the first two letters, e.g. "fr-BE" gives "fr"; a null or one-letter value
            // throws and returns "en".
            return Language._GetLanguageUser().ToLower().Substring(0, 2);
        }
        catch (Exception)
        {
            return "en";
        }
    }

    public static string GetShortLanguageUpper()
    {
        try
        {
            // Same as GetShortLanguage but uppercased, e.g. "nl-BE" gives "NL".
            return Language._GetLanguageUser().ToUpper().Substring(0, 2);
        }
        catch (Exception)
        {
            return "EN";
        }
    }

    public void ChangeLanguage(string language)
    {

        //Save the current language
        string oldLanguage = Language._GetLanguageUser();
        // The new language is stored before any redirect, so it applies even when the referring
        // page cannot be mapped.
        Language._SetLanguageUser(language);

        //Try to find if the current page exist for the new language
        string referrer = "";

        try
        {
            Uri referrerUri = HttpContext.Current.Request.UrlReferrer;
            // Only a referrer on the same host is used; a missing or foreign referrer stays empty,
            // which leads to the default-page branch below.
            if (referrerUri != null && String.Equals(referrerUri.Host, HttpContext.Current.Request.Url.Host, StringComparison.OrdinalIgnoreCase))
            {
                referrer = referrerUri.AbsoluteUri.ToLower();
            }
        }
        catch (Exception)
        {
        }

        //If the url referal is valid, ie on a site under sitenote
        if (oldLanguage != null && referrer.IndexOf(oldLanguage.ToLower()) != -1)
        {
            // Every occurrence of the old code is swapped. From fr-BE to nl-BE, a referrer ending
            // "/fr-be/contact.aspx" becomes "/nl-be/contact.aspx".
            referrer = referrer.Replace(oldLanguage.ToLower(), language.ToLower());

            //Try to find a page that match the new language
            string sitenodepage = HttpContext.Current.Request.RawUrl.ToLower().Replace(oldLanguage.ToLower(), language.ToLower());

            // Existence is checked on the current request's raw URL with the language swapped, not
            // on the referrer. The redirect goes to the rewritten referrer only when that page
            // exists.
            SiteNotePage sp = Settings._settings.HierarchyProvider.GetPageWithPath(sitenodepage);

            //If the page exist
            if (sp != null)
            {
                //Go to the new page
                HttpContext.Current.Response.Redirect(referrer);
            }
            else
            {
                //Go to the default page for this language
                if (Utils._InAdminMode)
                {
                    // Admin mode sends the user to the ".off.aspx" root page of the new language,
                    // otherwise to the ".aspx" one.
                    HttpContext.Current.Response.Redirect(Utils._ApplicationPath + Settings._settings.RootPage + "/" + language.ToLower() + ".off.aspx");
                }
                else
                {
                    HttpContext.Current.Response.Redirect(Utils._ApplicationPath + Settings._settings.RootPage + "/" + language.ToLower() + ".aspx");
                }
            }
        }
        else
        {
            //Go to the default page for this language
            if (Utils._InAdminMode)
            {
                // With no previous language, or a referrer that does not contain it, the new
                // language's root page is the target.
                HttpContext.Current.Response.Redirect(Utils._ApplicationPath + Settings._settings.RootPage + "/" + language.ToLower() + ".off.aspx");
            }
            else
            {
                HttpContext.Current.Response.Redirect(Utils._ApplicationPath + Settings._settings.RootPage + "/" + language.ToLower() + ".aspx");
            }
        }
    }
    /// <summary>
    /// Change language to French
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void frlink_Click(object sender, ImageClickEventArgs e)
    {
        // Each flag handler passes a full culture name, which LoadResources turns into the thread
        // culture on the next request.
        ChangeLanguage("fr-BE");
    }

    /// <summary>
    /// Change language to Dutch
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void nllink_Click(object sender, ImageClickEventArgs e)
    {
        ChangeLanguage("nl-BE");
    }

    /// <summary>
    ///  Change language to English
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void enlink_Click(object sender, ImageClickEventArgs e)
    {
        ChangeLanguage("en-US");
    }

}
