/*
 * Pager field template that, when paging is enabled, renders a page-size selector and its label.
 * Changing the size rewrites the anchor through client script and returns to page 1. PostLayout
 * sets currentPager and articleContext before the pager instantiates it.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using TelbeTro.SiteNOTE.Articles;
using TelbeTro.SiteNOTE.Articles.Classes;

namespace TelbeTro.SiteNOTE.Articles.Templates
{
    internal class PagerTemplate : ITemplate
    {
        public ArticleContext articleContext;

        public DataPager currentPager;

        public void InstantiateIn(System.Web.UI.Control container)
        {

            if (articleContext.ArticleInfo.usePager)
            {
                ListBox listBoxPagerSize = new ListBox();
                foreach (string item in articleContext.ArticleInfo.PagerAvailableSizes)
                {
                    listBoxPagerSize.Items.Add(new ListItem(item));
                }

                // The current PagerSize must be one of PagerAvailableSizes, or setting
                // SelectedValue throws.
                listBoxPagerSize.SelectedValue = articleContext.PagerSize.ToString();
                // One visible row with single selection renders as a drop-down.
                listBoxPagerSize.Rows = 1;

                string sortDir = "asc";
                if (articleContext.SortDirection.Equals(SortDirection.Descending)) { sortDir = "desc"; }

                listBoxPagerSize.SelectionMode = ListSelectionMode.Single;
                // For example, sort Title descending and choosing 20 gives
                // ChangeAnchor('Post=List;sort=Title$desc;rows=20;index=1').
                listBoxPagerSize.Attributes.Add("onChange", "ChangeAnchor('Post=List;sort=" + articleContext.SortExpression + "$" + sortDir + ";rows='+this.options[this.selectedIndex].value+';index=1')");

                Label label = new Label();
                label.Text = articleContext.ArticleInfo.PagerAvailableSizesLabel;

                HtmlGenericControl divPostsPagerSize = new HtmlGenericControl("div");
                divPostsPagerSize.Attributes.Add("class", "PostsPagerSize");
                
                divPostsPagerSize.Controls.Add(listBoxPagerSize);
                divPostsPagerSize.Controls.Add(label);
                container.Controls.Add(divPostsPagerSize);
            }
        }


        /// <summary>
        /// Parses the selected size and copies it to both the context and the pager so the two stay
        /// equal.
        /// </summary>
        private void listBoxPagerSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            articleContext.PagerSize = int.Parse(((ListBox)sender).SelectedValue);
            currentPager.PageSize = articleContext.PagerSize;
        }
    }
}
