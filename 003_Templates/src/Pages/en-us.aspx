<%@ Page Language="C#" MasterPageFile="~/Templates/RootMasterPage.master" Inherits="TelbeTro.SiteNote.Hierarchy.SiteNotePage" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p><a href="../Default.aspx">Welcome to SiteNote.</a></p>
</asp:Content>
