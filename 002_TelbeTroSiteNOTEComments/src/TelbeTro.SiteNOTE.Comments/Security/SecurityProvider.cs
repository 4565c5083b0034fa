/*
 * Checks whether the user of the current request holds a permission bit on the Comments
 * application, and returns false when no context or UserPrincipal exists.
 */
using System.Security;
using System.Web;
using TelbeTro.Suite.Core.Security.API.Principal;

namespace TelbeTro.SiteNOTE.Comments.Security
{
    /// <summary>
    /// The current user's rights on the Comments application of the Security Manager.
    /// </summary>
    public class SecurityProvider
    {
        public const string ApplicationName = "Comments";

        public static bool HasPermission(ulong permission)
        {
            UserPrincipal principal = HttpContext.Current == null ? null : HttpContext.Current.User as UserPrincipal;
            try
            {
                // The && short-circuits, so HasPermission is never called on a null principal.
                return principal != null && principal.HasPermission(ApplicationName, permission);
            }
            catch (SecurityException)
            {
                // A SecurityException raised by the check counts as a missing right instead of
                // reaching the caller.
                return false;
            }
        }
    }
}
