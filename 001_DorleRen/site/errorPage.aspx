<%@ Page Language="C#" AutoEventWireup="false" ValidateRequest="false" Inherits="DorleRen.Structure.Base.errorPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Error</title></head>
<body><form id="form1" runat="server"></form></body>
</html>
