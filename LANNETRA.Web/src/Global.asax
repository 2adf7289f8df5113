<%@ Application Codebehind="Global.asax.cs" Inherits="LANNETRA.Web.Global" Language="C#" %>
