/*
 * Code-behind for the popup page template. On load it rewrites the stylesheet links in the head to
 * point at the current design. It then copies the page's title, keywords and description from
 * SiteNotePageInfo into the header. The declared fields are the template's server controls,
 * including editor and catalog zones for content editing.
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
/// Popup page template
/// </summary>
public partial class Templates_Popup : TelbeTro.SiteNote.Hierarchy.SiteNotePage
{
    protected System.Web.UI.HtmlControls.HtmlHead head;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected TelbeTro.SiteNote.Controls.Toolbar toolbar;
    protected TelbeTro.SiteNote.Contents.SiteNoteContentManager SiteNoteContentManager;
    protected System.Web.UI.WebControls.SiteMapDataSource SiteMapDataSource3;
    protected System.Web.UI.WebControls.SiteMapDataSource SiteMapDataSource2;
    protected TelbeTro.SiteNote.Components.SiteNoteMapDataSource SiteMapDataSource4;
    protected System.Web.UI.WebControls.SiteMapDataSource SiteMapDataSource5;
    protected TelbeTro.SiteNote.Contents.SiteNoteBlocContent Main_Content;
    protected TelbeTro.SiteNote.Contents.XmlEditor MainBloc;
    protected TelbeTro.SiteNote.Contents.SiteNoteEditorZone EditorZone2;
    protected System.Web.UI.WebControls.WebParts.PropertyGridEditorPart PropertyGridEditorPart2;
    protected TelbeTro.SiteNote.Contents.SiteNoteAllowedContents CatalogZone;
    protected System.Web.UI.WebControls.WebParts.DeclarativeCatalogPart DeclarativeCatalogPart1;

    protected void Page_Load(object sender, EventArgs e)
    {
        //Force reset of style
        foreach (Control ctrl in this.head.Controls)
        {
            if (ctrl is HtmlLink)
            {
                HtmlLink lnk = (HtmlLink)ctrl;
                // Each head link carrying the %CurrentDesign% token gets the design name from
                // Utils.GetCurrentDesign(); links without the token keep their href.
                lnk.Href = lnk.Href.Replace("%CurrentDesign%", Utils.GetCurrentDesign());
            }
        }

        if (this.Page is SiteNotePage)
        {
            // Header is null when the page has no server-side head, and the title and meta updates
            // are then skipped.
            if (this.Page.Header != null)
            {
                this.Page.Header.Title = ((SiteNotePage)this.Page).SiteNotePageInfo.Title;
                foreach (Control ctrl in this.Page.Header.Controls)
                {
                    if (ctrl is HtmlMeta)
                    {
                        // Meta names are lowercased, so "Keywords" and "keywords" both match; any
                        // other meta tag keeps the content given in markup.
                        switch (((HtmlMeta)ctrl).Name.ToLower())
                        {
                            case "keywords":
                                ((HtmlMeta)ctrl).Content = ((SiteNotePage)this.Page).SiteNotePageInfo.Keywords;
                                break;
                            case "description":
                                ((HtmlMeta)ctrl).Content = ((SiteNotePage)this.Page).SiteNotePageInfo.Description;
                                break;

                        }
                    }
                }
            }
        }

    }

}
