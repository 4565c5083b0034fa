namespace SiteNoteWebApp
{
    /// <summary>
    /// The SiteNote web application's default page.
    /// </summary>
    public partial class _Default : System.Web.UI.Page
    {
    }
}
