<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="Pages_BugStatus_ListBugStatus" %>
<%@ Register TagPrefix="sc" Namespace="MELNEMEX.SearchControl" Assembly="MELNEMEX.SearchControl" %>
<%@ Register TagPrefix="wp" Namespace="MireRel.Common.WebPager" Assembly="MireRel.Common.WebPager" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <sc:SearchControl ID="SearchControl1" runat="server" InSQL="SELECT * FROM BugStatus" RowControls="3" />
    <asp:DataGrid ID="dg" runat="server" AutoGenerateColumns="False" DataKeyField="ID" Width="100%" CssClass="Grid">
        <HeaderStyle CssClass="Header" />
        <ItemStyle CssClass="Item" />
        <AlternatingItemStyle CssClass="AlternatingItem" />
        <Columns>
            <asp:TemplateColumn HeaderText="选择">
                <ItemTemplate><asp:CheckBox ID="cbxDelete" runat="server" /></ItemTemplate>
            </asp:TemplateColumn>
            <asp:BoundColumn DataField="ID" HeaderText="编号" />
            <asp:BoundColumn DataField="Name" HeaderText="状态名称" />
            <asp:BoundColumn DataField="Note" HeaderText="备注" />
            <asp:HyperLinkColumn HeaderText="查看" Text="查看" DataNavigateUrlField="ID" DataNavigateUrlFormatString="ModifyBugStatus.aspx?type=view&ID={0}" />
            <asp:HyperLinkColumn HeaderText="修改" Text="修改" DataNavigateUrlField="ID" DataNavigateUrlFormatString="ModifyBugStatus.aspx?type=edit&ID={0}" />
        </Columns>
    </asp:DataGrid>
    <wp:Pager ID="Pager1" runat="server" BindControlID="dg" ImageButtonEnabled="False" />
</asp:Content>
