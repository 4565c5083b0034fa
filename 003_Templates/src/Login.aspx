<%@ Page Language="C#" AutoEventWireup="true" Inherits="Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>SiteNote - Login</title>
</head>
<body>
    <form id="LoginForm" runat="server">
        <p>
            <asp:Label AssociatedControlID="UserName" runat="server" Text="Name" />
            <asp:TextBox ID="UserName" runat="server" />
            <asp:RequiredFieldValidator ControlToValidate="UserName" runat="server" ErrorMessage="The name is required." />
        </p>
        <p>
            <asp:Label AssociatedControlID="Password" runat="server" Text="Password" />
            <asp:TextBox ID="Password" runat="server" TextMode="Password" />
            <asp:RequiredFieldValidator ControlToValidate="Password" runat="server" ErrorMessage="The password is required." />
        </p>
        <asp:Button ID="LoginButton" runat="server" Text="Log in" OnClick="LoginButton_Click" />
        <asp:Label ID="Message" runat="server" CssClass="LoginMessage" EnableViewState="false" />
    </form>
</body>
</html>
