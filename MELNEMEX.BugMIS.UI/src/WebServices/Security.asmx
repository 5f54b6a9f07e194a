<%@ WebService Language="C#" Class="MELNEMEX.BugMIS.UI.Security" %>
