<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="Pages_Bug_AddBug" %>
<%@ Register TagPrefix="mu" Namespace="MireRel.MultiUploader" Assembly="MireRel.MultiUploader" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<script type="text/javascript">
// 必填的输入框为空时提示并返回false（不提交），否则返回true
function isEmpty(input)
{
	if (input.value.replace(/^\s+|\s+$/g, "") != "") return true;
	alert(input.title + "不能为空！");
	input.focus();
	return false;
}
</script>
<table class="EditTable" width="98%" align="center">
	<tr><td class="EditHeader" colspan="4">新增缺陷</td></tr>
	<tr><td>所属项目：</td><td><asp:TextBox ID="txtProject_ID" runat="server" ReadOnly="true" /></td>
		<td>缺陷名称：</td><td><asp:TextBox ID="txtBugName" runat="server" ClientIDMode="Static" ToolTip="缺陷名称" Width="300" />*</td></tr>
	<tr><td>所属模块：</td><td><asp:DropDownList ID="ddlProjectModule" runat="server" /></td>
		<td>发布版本：</td><td><asp:DropDownList ID="ddlReleaseVersion" runat="server" /></td></tr>
	<tr><td>缺陷类型：</td><td><asp:DropDownList ID="ddlBugType" runat="server" /></td>
		<td>缺陷状态：</td><td><asp:DropDownList ID="ddlBugStatus" runat="server" /></td></tr>
	<tr><td>严重程度：</td><td><asp:DropDownList ID="ddlSeverityType" runat="server" /></td>
		<td>优先级：</td><td><asp:DropDownList ID="ddlPriorityType" runat="server" /></td></tr>
	<tr><td>解决人：</td><td><asp:DropDownList ID="ddlResolveUser" runat="server" /></td>
		<td>解决时间：</td><td><asp:TextBox ID="txtResolveTime" runat="server" /></td></tr>
	<tr><td>创建人：</td><td><asp:TextBox ID="txtCreator" runat="server" ReadOnly="true" /></td>
		<td>创建时间：</td><td><asp:TextBox ID="txtCreateTime" runat="server" ReadOnly="true" /></td></tr>
	<tr><td>缺陷描述：</td><td colspan="3"><asp:TextBox ID="txtDescription" runat="server" TextMode="MultiLine" Rows="5" Width="90%" /></td></tr>
	<tr><td>原因：</td><td colspan="3"><asp:TextBox ID="txtReason" runat="server" TextMode="MultiLine" Rows="3" Width="90%" /></td></tr>
	<tr><td>解决说明：</td><td colspan="3"><asp:TextBox ID="txtResolveNote" runat="server" TextMode="MultiLine" Rows="3" Width="90%" /></td></tr>
	<tr><td>备注：</td><td colspan="3"><asp:TextBox ID="txtNote" runat="server" TextMode="MultiLine" Rows="2" Width="90%" /></td></tr>
	<tr><td>附件：</td><td colspan="3"><table><mu:MultiUploader ID="MultiUploader1" runat="server" /></table></td></tr>
	<tr><td colspan="4" align="center">
		<asp:Button ID="btnSave" runat="server" Text="保存" CssClass="bt" OnClick="btnSave_Click" />
		<asp:Button ID="btnCancle" runat="server" Text="返回" CssClass="bt" OnClick="btnCancle_Click" /></td></tr>
</table>
</asp:Content>
