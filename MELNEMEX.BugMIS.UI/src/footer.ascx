<%@ Control Language="C#" AutoEventWireup="true" Inherits="MELNEMEX.BugMIS.UI.footer" %>
<div class="footer">BugMIS 缺陷管理系统</div>
