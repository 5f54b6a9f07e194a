<%@ Page Language="C#" MasterPageFile="~/MainMasterPage.master" AutoEventWireup="true" Inherits="MELNEMEX.BugMIS.UI.Error" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="error">
        <h3>出错了</h3>
        <asp:Label ID="LbErrMsg" runat="server" />
        <p><a href="javascript:history.back()">返回</a> <a href="<%= Request.ApplicationPath %>/default.aspx">首页</a></p>
    </div>
</asp:Content>
