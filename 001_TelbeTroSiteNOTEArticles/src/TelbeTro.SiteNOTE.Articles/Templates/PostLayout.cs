/*
 * Layout template for the post list: it wraps the ListView's itemPlaceholder in an ol and frames
 * it with a pager and a sorting bar above and below. Pagers are added only when usePager is set,
 * while the sorting bars always appear. Each pager combines numeric page links with a
 * PagerTemplate size selector, and every sort link changes the page through ChangeAnchor instead
 * of posting back.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using TelbeTro.SiteNOTE.Articles;
using TelbeTro.SiteNOTE.Articles.Classes;

namespace TelbeTro.SiteNOTE.Articles.Templates
{
    public class PostLayout : LayoutTemplate
    {
        /// <summary>
        /// The context is handed to the base class and read back through Context.
        /// </summary>
        public PostLayout(ArticleContext context) : base(context) 
        {            
        }



        public override void InstantiateIn(System.Web.UI.Control container)
        {
            HtmlGenericControl ol = new HtmlGenericControl("ol");
            HtmlGenericControl li = new HtmlGenericControl("li");
            li.ID = "itemPlaceholder";
            ol.Controls.Add(li);

            // Order is top pager, top sorting, list, bottom pager, then bottom sorting.
            if (Context.ArticleInfo.usePager)
            {
                container.Controls.Add(GetPager("Top"));
            }

            container.Controls.Add(GetSorting("Top"));

            container.Controls.Add(ol);

            if (Context.ArticleInfo.usePager)
            {
                container.Controls.Add(GetPager("Bottom"));
            }

            container.Controls.Add(GetSorting("Bottom"));
        }



        private DataPager GetPager(string pos)
        {
            DataPager currentPager = new DataPager();
            // The position suffix gives the two pagers distinct IDs, DataPagerTop and
            // DataPagerBottom.
            currentPager.ID = "DataPager" + pos;
            currentPager.PageSize = Context.PagerSize;
            NumericPagerField numericPagerField = new NumericPagerField();
            currentPager.Fields.Add(numericPagerField);
            // The pager reads and writes the page number through the "index" query string key, the
            // same name the client anchors use.
            currentPager.QueryStringField = "index";

            // The size selector gets this pager and the shared context so its handler can update
            // both.
            PagerTemplate pagerTemplate = new PagerTemplate();
            pagerTemplate.currentPager = currentPager;
            pagerTemplate.articleContext = Context;
            TemplatePagerField templatePagerField = new TemplatePagerField();
            templatePagerField.PagerTemplate = pagerTemplate;

            currentPager.Fields.Add(templatePagerField);
            return currentPager;
        }

        private HtmlGenericControl GetSorting(string pos)
        {
            HtmlGenericControl divPostSorting = new HtmlGenericControl("div");
            divPostSorting.Attributes.Add("class", "PostSorting");

            //Sorting Links
            LinkButton btnSortByTitle = new LinkButton();
            btnSortByTitle.CssClass = "SortByTitleButton";
            // Suffixing every ID with the position keeps the top and bottom bars from clashing.
            btnSortByTitle.ID = "buttonSortByTitle" + pos;
            btnSortByTitle.Text = Context.ArticleInfo.SortByTitleButtonText;
            // Title sorts ascending, while creation date and comment count sort descending. Each
            // link keeps the current rows and page, and the trailing return false cancels the
            // link's postback.
            btnSortByTitle.Attributes.Add("onClick", "ChangeAnchor('Post=List;sort=Title$asc;rows=" +  Context.PagerSize + ";index=" + Context.PagerIndex + "');return false;");
            divPostSorting.Controls.Add(btnSortByTitle);

            LinkButton btnSortByCreationDate = new LinkButton();
            btnSortByCreationDate.CssClass = "SortByCreationDateButton";
            btnSortByCreationDate.ID = "buttonSortByCreationDate" + pos;
            btnSortByCreationDate.Text = Context.ArticleInfo.SortByCreationDateButtonText;
            btnSortByCreationDate.CommandName = "Sort";
            btnSortByCreationDate.CommandArgument = "CreationDate";
            btnSortByCreationDate.Attributes.Add("onClick", "ChangeAnchor('Post=List;sort=CreationDate$desc;rows=" + Context.PagerSize + ";index=" + Context.PagerIndex + "');return false;");
            divPostSorting.Controls.Add(btnSortByCreationDate);

            LinkButton btnSortByNbComments = new LinkButton();
            btnSortByNbComments.CssClass = "SortByNbCommentsButton";
            btnSortByNbComments.ID = "buttonSortByNbComments" + pos;
            btnSortByNbComments.Text = Context.ArticleInfo.SortByNbCommentsButtonText;
            btnSortByNbComments.CommandName = "Sort";
            btnSortByNbComments.CommandArgument = "NbComments DESC";
            btnSortByNbComments.Attributes.Add("onClick", "ChangeAnchor('Post=List;sort=NbComments$desc;rows=" + Context.PagerSize + ";index=" + Context.PagerIndex + "');return false;");
            divPostSorting.Controls.Add(btnSortByNbComments);

            return divPostSorting;

        }
    }
}
