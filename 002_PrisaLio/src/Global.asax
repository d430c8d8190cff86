<%@ Application Inherits="PrisaLio.MvcApplication" Language="C#" %>
