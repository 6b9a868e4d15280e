<%@ Application Inherits="Attachments.Expert.WebApiApplication" Language="C#" %>
