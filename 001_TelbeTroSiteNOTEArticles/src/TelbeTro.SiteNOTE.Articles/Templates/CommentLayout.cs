/*
 * Layout template for the comments list: an ol with class CommentsListContainer holding an li with
 * ID itemPlaceholder, which a ListView replaces with its items.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using TelbeTro.SiteNOTE.Articles;

namespace TelbeTro.SiteNOTE.Articles.Templates
{
    internal class CommentLayout : ITemplate
    {
        public void InstantiateIn(System.Web.UI.Control container)
        {
        HtmlGenericControl ol = new HtmlGenericControl("ol");
        ol.Attributes.Add("class", "CommentsListContainer");

        HtmlGenericControl li = new HtmlGenericControl("li");
        li.ID = "itemPlaceholder";
        ol.Controls.Add(li);

        container.Controls.Add(ol);
        }
    }
}
