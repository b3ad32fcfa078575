<%@ Page Language="C#" AutoEventWireup="false" Inherits="DorleRenExample.ExamplePage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>DorleRen example</title></head>
<body>
<form id="form1" runat="server">
<p><asp:Literal id="Greeting" runat="server"/></p>
<p>Visits in this session: <asp:Literal id="Visits" runat="server"/>;
greetings since the site started: <asp:Literal id="Greetings" runat="server"/>;
name of your last visit: <asp:Literal id="Previous" runat="server"/></p>
</form>
</body>
</html>
