<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="MELNEMEX.BugMIS.UI.BasePage" %>
<%@ Register TagPrefix="fc" Namespace="MileRix.Security.FunctionControls" Assembly="MileRix.Security.FunctionControls" %>
<%-- 示例：功能控件（003）。用户没有控件的功能（FunctionID）时，FButton、FLabel等隐藏，FLinkButton变为不可用。 --%>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
	<h3>功能控件示例</h3>
	<p>查看缺陷（Bug/View）：
		<fc:FButton ID="btnView" runat="server" Text="查看按钮" IsFunctionControl="true" FunctionID="Bug/View" />
		<fc:FLinkButton ID="lbtView" runat="server" Text="查看链接" IsFunctionControl="true" FunctionID="Bug/View" /></p>
	<p>删除缺陷（Bug/Delete）：
		<fc:FButton ID="btnDelete" runat="server" Text="删除按钮" IsFunctionControl="true" FunctionID="Bug/Delete" />
		<fc:FLinkButton ID="lbtDelete" runat="server" Text="删除链接" IsFunctionControl="true" FunctionID="Bug/Delete" />
		<fc:FHyperLink ID="hlDelete" runat="server" Text="删除超链接" NavigateUrl="#" IsFunctionControl="true" FunctionID="Bug/Delete" />
		<fc:FLabel ID="lblDelete" runat="server" Text="删除标签" IsFunctionControl="true" FunctionID="Bug/Delete" /></p>
</asp:Content>
