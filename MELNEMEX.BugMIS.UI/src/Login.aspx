<%@ Page Language="C#" MasterPageFile="~/MainMasterPage.master" AutoEventWireup="false" Inherits="MELNEMEX.BugMIS.UI.Login" %>
<%@ Register TagPrefix="sec" Namespace="MileRix.Security.LoginControl" Assembly="MileRix.Security.LoginControl" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="login">
        <h3>用户登录</h3>
        <sec:Login ID="Login1" runat="server" SystemTypeID="BugMIS" GoPage="default.aspx" ButtonType="Button" />
        <asp:Button ID="btnTest" runat="server" Text="试用" OnClick="btnTest_Click" CausesValidation="false" />
    </div>
</asp:Content>
