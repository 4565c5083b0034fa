<%@ Page Language="C#" Inherits="TelbeTro.SiteNote.WWW.GetFile" %>
