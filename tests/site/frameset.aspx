<%@ Page Language="C#" AutoEventWireup="false" %>
<%@ Register TagPrefix="dorleren" TagName="FramesetHtml" Src="~/FramesetHtml.ascx" %>
<dorleren:FramesetHtml runat="server"/>
