<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="MELNEMEX.BugMIS.UI.ModifyPassword" %>
<%@ Register TagPrefix="sec" Namespace="MileRix.Security.LoginControl" Assembly="MileRix.Security.LoginControl" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <sec:ModifyPWD ID="ModifyPWD1" runat="server" SystemTypeID="BugMIS" ButtonType="Button" OkPage="default.aspx" CancelPage="default.aspx" />
</asp:Content>
