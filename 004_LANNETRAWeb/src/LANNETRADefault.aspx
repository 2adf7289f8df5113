<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="LANNETRADefault.aspx.cs" Inherits="LANNETRA.Web.LANNETRADefault" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
