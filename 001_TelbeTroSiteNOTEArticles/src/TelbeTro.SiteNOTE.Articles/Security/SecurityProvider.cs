using System.Security;
using System.Web;
using TelbeTro.Suite.Core.Security.API.Principal;

namespace TelbeTro.SiteNOTE.Articles.Security
{
    /// <summary>
    /// The current user's rights on the Articles application of the Security Manager, one bit per right.
    /// </summary>
    public class SecurityProvider
    {
        public const string ApplicationName = "Articles";

        public class Permission
        {
            public const ulong AddComment = 1UL << 27;
            public const ulong AddFollowUp = 1UL << 29;
        }

        public static bool HasPermission(ulong permission)
        {
            UserPrincipal principal = HttpContext.Current == null ? null : HttpContext.Current.User as UserPrincipal;
            try
            {
                return principal != null && principal.HasPermission(ApplicationName, permission);
            }
            catch (SecurityException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Rights on posts and comments (1 &lt;&lt; 24 adds posts, 1 &lt;&lt; 28 sticks them).
    /// </summary>
    public enum SecurityAction
    {
        PostsDelete = 1 << 25,
        CommentsDelete = 1 << 26
    }
}
