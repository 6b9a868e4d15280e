<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head><title><%: (string)ViewBag.Title %></title></head>
<body>
  <p><%: Attachments.Expert.Resources.Messages.ProductName %>: <%: User.Identity.IsAuthenticated ? User.Identity.Name : "" %></p>
  <a href="<%: Url.Action("Logout", "Home") %>">Logout</a>
</body>
</html>
