<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="MELNEMEX.BugMIS.UI.Dictionary" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <fieldset>
        <legend>数据字典</legend>
        <ul>
            <li><a href="Pages/BugType/ListBugType.aspx">缺陷类型</a></li>
            <li><a href="Pages/BugStatus/ListBugStatus.aspx">缺陷状态</a></li>
            <li><a href="Pages/SeverityType/ListSeverityType.aspx">严重程度</a></li>
            <li><a href="Pages/PriorityType/ListPriorityType.aspx">优先级</a></li>
        </ul>
    </fieldset>
</asp:Content>
