<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="Pages_ProjectSecurity_ListProjectSecurity" %>
<%@ Register TagPrefix="sc" Namespace="MELNEMEX.SearchControl" Assembly="MELNEMEX.SearchControl" %>
<%@ Register TagPrefix="wp" Namespace="MireRel.Common.WebPager" Assembly="MireRel.Common.WebPager" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <sc:SearchControl ID="SearchControl1" runat="server" InSQL="SELECT * FROM Project" RowControls="1" />
    <asp:DataGrid ID="dg" runat="server" AutoGenerateColumns="False" DataKeyField="ID" Width="100%" CssClass="Grid" OnItemDataBound="dg_ItemDataBound">
        <HeaderStyle CssClass="Header" />
        <ItemStyle CssClass="Item" />
        <AlternatingItemStyle CssClass="AlternatingItem" />
        <Columns>
            <asp:TemplateColumn HeaderText="选择">
                <ItemTemplate><asp:CheckBox ID="cbxDelete" runat="server" /></ItemTemplate>
            </asp:TemplateColumn>
            <asp:TemplateColumn HeaderText="编号">
                <ItemTemplate><asp:Label ID="lblID" runat="server" Text='<%# Eval("ID") %>' /></ItemTemplate>
            </asp:TemplateColumn>
            <asp:BoundColumn DataField="Name" HeaderText="项目名称" />
            <asp:TemplateColumn HeaderText="可访问的机构">
                <ItemTemplate><asp:Label ID="lblOU_ID" runat="server" /></ItemTemplate>
            </asp:TemplateColumn>
            <asp:HyperLinkColumn HeaderText="修改" Text="修改" DataNavigateUrlField="ID" DataNavigateUrlFormatString="ModifyProjectSecurity.aspx?type=edit&ID={0}" />
        </Columns>
    </asp:DataGrid>
    <wp:Pager ID="Pager1" runat="server" BindControlID="dg" ImageButtonEnabled="False" />
</asp:Content>
