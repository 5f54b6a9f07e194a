<%@ Control Language="C#" AutoEventWireup="true" Inherits="MELNEMEX.BugMIS.UI.Header" %>
<div class="header">
    <div class="user">
        <img src="<%= user_ui %>" alt="" /> <asp:Label ID="lblUserName" runat="server" />
        <asp:LinkButton ID="Logout" runat="server" Text="退出" CausesValidation="false" />
    </div>
    <div class="title">BugMIS 缺陷管理系统 <span class="project"><%= SelectProjectName %></span></div>
    <asp:Menu ID="Menu1" runat="server" Orientation="Horizontal" CssClass="menu" StaticSubMenuIndent="0" />
</div>
