<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="LANNETRADefault.aspx.cs" Inherits="LANNETRA.Web.LANNETRADefault" %>
<form id="form1" runat="server">
</form>
