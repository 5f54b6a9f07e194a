<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="Pages_Bug_ListBug" %>
<%@ Register TagPrefix="sc" Namespace="MELNEMEX.SearchControl" Assembly="MELNEMEX.SearchControl" %>
<%@ Register TagPrefix="wp" Namespace="MireRel.Common.WebPager" Assembly="MireRel.Common.WebPager" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<sc:SearchControl ID="SearchControl1" runat="server" InSQL="SELECT * FROM Bug" />
<asp:DataGrid ID="dg" runat="server" AutoGenerateColumns="False" DataKeyField="ID" Width="99%" HorizontalAlign="Center" CssClass="Grid" OnItemDataBound="dg_ItemDataBound">
	<HeaderStyle CssClass="Header" />
	<ItemStyle CssClass="Item" />
	<AlternatingItemStyle CssClass="AlternatingItem" />
	<Columns>
		<asp:TemplateColumn HeaderText="选择"><ItemTemplate><asp:CheckBox ID="cbxDelete" runat="server" /></ItemTemplate></asp:TemplateColumn>
		<asp:BoundColumn DataField="BugName" HeaderText="缺陷名称" />
		<asp:TemplateColumn HeaderText="所属模块"><ItemTemplate><asp:Label ID="lblProjectModule_ID" runat="server" Text='<%# Eval("ProjectModule_ID") %>' /></ItemTemplate></asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="缺陷状态"><ItemTemplate><asp:Label ID="lblBugStatus_ID" runat="server" Text='<%# Eval("BugStatus_ID") %>' /></ItemTemplate></asp:TemplateColumn>
		<asp:TemplateColumn HeaderText="严重程度"><ItemTemplate><asp:Label ID="lblSeverityType_ID" runat="server" Text='<%# Eval("SeverityType_ID") %>' /></ItemTemplate></asp:TemplateColumn>
		<asp:BoundColumn DataField="Creator" HeaderText="创建人员" />
		<asp:BoundColumn DataField="CreateTime" HeaderText="创建时间" />
		<asp:HyperLinkColumn Text="查看" HeaderText="查看" DataNavigateUrlField="ID" DataNavigateUrlFormatString="ViewBug.aspx?ID={0}" />
		<asp:HyperLinkColumn Text="修改" HeaderText="修改" DataNavigateUrlField="ID" DataNavigateUrlFormatString="ModifyBug.aspx?ID={0}" />
	</Columns>
</asp:DataGrid>
<wp:Pager ID="Pager1" runat="server" BindControlID="dg" ImageButtonEnabled="False" />
</asp:Content>
