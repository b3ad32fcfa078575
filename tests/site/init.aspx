<%@ Page Language="C#" AutoEventWireup="false" Inherits="DorleRen.Structure.Model.WebLayer" %>
<script runat="server">
protected override void OnPreInit(EventArgs e) { base.OnPreInit(e); Init += delegate { Response.Write("Init raised"); }; }
</script>
