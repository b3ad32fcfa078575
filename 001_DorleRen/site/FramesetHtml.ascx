<%@ Control Language="C#" AutoEventWireup="false" Inherits="DorleRen.Structure.Base.FramesetHtml" %>
