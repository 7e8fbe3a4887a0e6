<%@ Application Language="C#" Inherits="Backend.Global" %>
