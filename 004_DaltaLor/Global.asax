<%@ Application Inherits="DaltaLor.MvcApplication" Language="C#" %>
