<%@ Page Language="C#" AutoEventWireup="false" %>
<% throw new InvalidOperationException(Request["message"]); %>
