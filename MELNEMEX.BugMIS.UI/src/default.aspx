<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="MELNEMEX.BugMIS.UI._default" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <fieldset>
        <legend>请选择项目</legend>
        <ul>
        <asp:Repeater ID="Repeater1" runat="server" OnItemCommand="Repeater1_ItemCommand">
            <ItemTemplate>
                <li><asp:LinkButton ID="lbProject" runat="server" CommandArgument='<%# Eval("ID") %>' Text='<%# Eval("Name") %>' /></li>
            </ItemTemplate>
        </asp:Repeater>
        </ul>
    </fieldset>
</asp:Content>
