<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="printdisbill.aspx.cs" Inherits="IP_PrintDisbill" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Discharge Bill</title>
</head>
<body>
  <form id="PrintForm" runat="server">
    <span id="spTitle" runat="server"></span>
    <div id="PrintAreaDiv" runat="server"></div>
  </form>
</body>
</html>
