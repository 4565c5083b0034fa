/*
 * Holds the per-listing view state (sort column and direction, pager index and pager size)
 * together with the ArticleInfo it was built from. The constructor starts with the newest
 * CreationDate first on page 1, and picks a page size from the configured list of sizes.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web;
using System.Web.Caching;
using TelbeTro.SiteNOTE.Articles.Provider;
using TelbeTro.SiteNOTE.Articles.Controls;
using System.Web.UI.WebControls.Expressions;

using TelbeTro.SiteNOTE.Articles.Classes;
using TelbeTro.SiteNOTE.Articles.Templates;

using TelbeTro.SiteNote.Components;

namespace TelbeTro.SiteNOTE.Articles.Classes
{
	public class ArticleContext
	{
		private readonly ArticleInfo articleInfo;
        public string SortExpression { get; set; }
        public SortDirection SortDirection { get; set; }
        public int PagerIndex { get; set; }
        public int PagerSize { get; set; }
        public ArticleInfo ArticleInfo
        {
            get
            {
                return articleInfo;
            }
        }

        public ArticleContext(ArticleInfo articleInfo)
		{
            SortExpression = "CreationDate";
            SortDirection = SortDirection.Descending;
            PagerIndex = 1;
            PagerSize = 1;
            // The page size is the first listed size unless an entry equals DefaultPagerSize.
            // Sizes {"5","10","20"} give 10 with a default of 10 and 5 with a default of 15, and
            // an empty list keeps 1. A null articleInfo or size list throws here, and a
            // non-numeric entry makes int.Parse throw FormatException.
            if (articleInfo.PagerAvailableSizes.Length > 0)
            {
                PagerSize = int.Parse(articleInfo.PagerAvailableSizes[0]);
                foreach (string size in articleInfo.PagerAvailableSizes)
                {
                    if (int.Parse(size) == articleInfo.DefaultPagerSize)
                    {
                        PagerSize = int.Parse(size);
                    }
                }
            }
			
           

			this.articleInfo = articleInfo;
		
		}
	}
}
