using System;
using System.Web.Security;
using System.Web.UI.WebControls;
using TelbeTro.Suite.Core.Security.API;
using TelbeTro.Suite.Core.Security.API.Configuration;
using TelbeTro.Suite.Core.Security.API.Principal;
using TelbeTro.Suite.Core.Utils.Error;
using TelbeTro.Suite.Core.Utils.Remoting;

/// <summary>
/// The login page of the securityManager section: authenticates against the Security Manager
/// and issues a Forms cookie named by the user's id, which the Security HttpModule reads back.
/// </summary>
public partial class Login : System.Web.UI.Page
{
    protected TextBox UserName;
    protected TextBox Password;
    protected Label Message;

    protected void LoginButton_Click(object sender, EventArgs e)
    {
        if (!IsValid)
            return;
        ErrorManagement.Reset();
        ISecurityManager manager = (ISecurityManager)ServiceHelper._GetManager(Settings._ServiceName);
        UserPrincipal principal = manager.AuthenticateUser(UserName.Text, Password.Text);
        if (principal == null)
        {
            ErrorCode error = ErrorManagement.GetLastError();
            Message.Text = error != null ? error.LabelClientCode : "Unknown user.";
            return;
        }
        FormsAuthentication.RedirectFromLoginPage(((UserIdentity)principal.Identity).Id.ToString(), false);
    }
}
