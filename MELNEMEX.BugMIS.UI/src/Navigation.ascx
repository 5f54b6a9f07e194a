<%@ Control Language="C#" AutoEventWireup="true" Inherits="MELNEMEX.BugMIS.UI.Navigation" %>
<div class="nav">当前位置：<asp:Label ID="lblNavigation" runat="server" /></div>
<h3 class="pagename"><asp:Label ID="uc_lblPageName" runat="server" /></h3>
