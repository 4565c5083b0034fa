using System.Text.RegularExpressions;
using System.Web;

namespace TelbeTro.SiteNote.Components
{
	public class Language
	{
		/// <summary>The user's language, put in the request's items by the Security HttpModule.</summary>
		public static string _GetLanguageUser()
		{
			// Null when the module has not set it. Outside a request HttpContext.Current is null
			// and this throws.
			return (string)HttpContext.Current.Items["UserLanguage"];
		}

		/// <summary>Keeps the user's language in the session, where the Security HttpModule picks it up.</summary>
		public static void _SetLanguageUser(string language)
		{
			// Written to both places: the session for later requests, and the items so this
			// request sees the new language at once.
			HttpContext.Current.Session["UserLanguage"] = language;
			HttpContext.Current.Items["UserLanguage"] = language;
		}

		/// <summary>The language a page's path names (".../fr-BE.aspx" or ".../fr-BE/..."), or null.</summary>
		public static string _GetPageLanguage(string path)
		{
			// The query string is dropped first and matching ignores case. "/site/fr-BE.aspx"
			// gives "fr-BE", "/en/page.aspx" gives "en", and "/fr.off.aspx" gives "fr". The first
			// match in the path wins.
			Match match = Regex.Match(path.Split('?')[0], @"/([a-z]{2}(-[a-z]{2})?)(\.off)?(\.aspx$|/)", RegexOptions.IgnoreCase);
			return match.Success ? match.Groups[1].Value : null;
		}
	}
}
