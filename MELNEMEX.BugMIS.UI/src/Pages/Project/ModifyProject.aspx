<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="Pages_Project_ModifyProject" %>
<%@ Register TagPrefix="ec" Namespace="MELNEMEX.EditControl" Assembly="MELNEMEX.EditControl" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <ec:EditControl ID="EditControl1" runat="server" Width="100%" ShowErrorAfter="True" />
</asp:Content>
