<%@ Page Language="C#" AutoEventWireup="true" Inherits="Templates_Popup" %>
<%@ Register Assembly="TelbeTro.SiteNote" Namespace="TelbeTro.SiteNote.Contents" TagPrefix="sn" %>
<!DOCTYPE html>
<html>
<head id="head" runat="server">
    <title></title>
    <meta name="keywords" content="" />
    <meta name="description" content="" />
    <link runat="server" href="~/Designs/%CurrentDesign%/style.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <sn:SiteNoteContentManager ID="SiteNoteContentManager" runat="server" Personalization-Enabled="false" />
        <sn:SiteNoteBlocContent ID="Main_Content" runat="server" />
    </form>
</body>
</html>
