<%@ Page Language="C#" AutoEventWireup="true" Inherits="SiteNoteWebApp._Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>SiteNote</title>
</head>
<body>
    <form id="form1" runat="server">
        <p class="User">Signed in as <%= HttpUtility.HtmlEncode(User.Identity.Name) %> (<%= HttpUtility.HtmlEncode(TelbeTro.SiteNote.Components.Language._GetLanguageUser()) %>)</p>
        <p><a href="../Default.aspx">SiteNote</a></p>
    </form>
</body>
</html>
