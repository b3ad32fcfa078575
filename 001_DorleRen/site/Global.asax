<%@ Application Language="C#" Inherits="DorleRen.Structure.Base.Global" %>
