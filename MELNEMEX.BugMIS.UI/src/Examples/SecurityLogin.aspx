<%@ Page Language="C#" AutoEventWireup="true" %>
<%@ Register TagPrefix="sl" Namespace="MileRix.Security.SecurityLoginControl" Assembly="MileRix.Security.SecurityLoginControl" %>
<%-- 示例：权限系统管理员登录（006 Login 控件）。只有“管理员”角色的用户能登录；用户名填 get 时显示本机标识。 --%>
<html>
<head><title>权限系统管理员登录</title></head>
<body>
<form id="form1" runat="server">
	<h3>权限系统管理员登录</h3>
	<sl:Login ID="Login1" runat="server" ButtonType="Button" BGImage="" UIDDes="用户名：" PWDDes="密码：" GoPage="SecurityLogin.aspx?ok=1" />
	<p><%= Request.QueryString["ok"] != null && Session["Identity"] != null ? "管理员登录成功" : "" %></p>
</form>
</body>
</html>
