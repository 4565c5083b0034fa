<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Templates/RootMasterPage.master" Inherits="_Default" ValidateRequest="false" %>
<%@ Register Assembly="TelbeTro.SiteNote" Namespace="TelbeTro.SiteNote.Contents" TagPrefix="sn" %>
<%@ Register Assembly="TelbeTro.SiteNOTE.Articles" Namespace="TelbeTro.SiteNOTE.Articles" TagPrefix="articles" %>
<%@ Register Src="~/Controls/Videos.ascx" TagName="Videos" TagPrefix="uc" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <sn:SiteNoteBlocContent ID="SiteNoteBlocContent_Main" runat="server">
        <ZoneTemplate>
            <articles:Blog ID="Blog" runat="server" Title="Blog" />
        </ZoneTemplate>
    </sn:SiteNoteBlocContent>
    <uc:Videos ID="Videos" runat="server" />
</asp:Content>
