<%@ Page Language="C#" AutoEventWireup="true" Inherits="MELNEMEX.BugMIS.UI.UnLogin" %>
<html>
<body>
<form id="Form1" runat="server"></form>
</body>
</html>
