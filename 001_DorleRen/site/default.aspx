<%@ Page Language="C#" AutoEventWireup="false" Inherits="DorleRen.Structure.Base._default" %>
