using System.Web;

namespace TelbeTro.SiteNote.Components
{
	public class Utils
	{
		/// <summary>The application path, ending with "/", stored by the Suite's Remoting HttpModule.</summary>
		public static string _ApplicationPath
		{
			// Null when the module has not stored the value yet.
			get { return (string)HttpContext.Current.Application["ApplicationPath"]; }
		}

		/// <summary>True on the offline (.off.aspx) pages, where pages are edited.</summary>
		public static bool _InAdminMode
		{
			// Lowered first, so "Page.OFF.ASPX" also counts as an offline page.
			get { return HttpContext.Current.Request.Path.ToLower().EndsWith(".off.aspx"); }
		}

		public static string GetCurrentDesign()
		{
			return Settings._settings.Design;
		}

		/// <summary>The membership user name of an identity name: a Windows name loses its domain.</summary>
		public static string _GetUserName(string identityName)
		{
			// "DOMAIN\jdoe" gives "jdoe". A name with no backslash is returned whole, because
			// LastIndexOf gives -1 and adding 1 makes the start 0.
			return identityName.Substring(identityName.LastIndexOf('\\') + 1);
		}

		public static string _MapPath(string path)
		{
			return HttpContext.Current.Server.MapPath(path);
		}
	}
}
