<%@ Control Language="C#" AutoEventWireup="true" Inherits="Controls_Videos" %>
<%@ Register Assembly="TelbeTro.SiteNote" Namespace="TelbeTro.SiteNote.Controls" TagPrefix="sn" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<div class="Videos">
    <sn:VideosList ID="VideoList" runat="server" CssClass="VideosList" />
    <% if (currentVideo != null) { %>
    <div class="CurrentVideo">
        <img src="<%= HttpUtility.HtmlAttributeEncode(VideoID) %>" alt="" />
        <p>Uploaded by <a href="mailto:<%= HttpUtility.HtmlAttributeEncode(UserEmail) %>"><%= HttpUtility.HtmlEncode(UserName) %></a></p>
        <p>Rating: <%= Cotation %>/10 (<%= NbCotations %> ratings)</p>
    </div>
    <% } %>
    <ajaxToolkit:Rating ID="Rating" runat="server" OnChanged="rating_Changed" />
    <sn:CommentsList ID="CommentsList" runat="server" />
</div>
