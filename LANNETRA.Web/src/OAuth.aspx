<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="OAuth.aspx.cs" Inherits="LANNETRA.Web.OAuth" %>
<form id="form1" runat="server">
</form>
