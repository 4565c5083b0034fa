/*
 * Code-behind for the default page; its behaviour comes from SiteNotePage, since its own load
 * handler does nothing.
 */
using TelbeTro.SiteNote.Components;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using TelbeTro.SiteNote;
using TelbeTro.SiteNote.Hierarchy;
public partial class _Default : TelbeTro.SiteNote.Hierarchy.SiteNotePage
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
