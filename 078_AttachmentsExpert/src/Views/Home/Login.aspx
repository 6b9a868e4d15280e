<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<% var error = (Attachments.Expert.Code.Error)Model; %>
<!DOCTYPE html>
<html>
<head><title><%: (string)ViewBag.Title %></title></head>
<body>
  <p class="message"><%: error == null ? "" : error.Message %></p>
  <form method="post" action="<%: Url.Action("Login", "Home") %>">
    <select name="instance"><option>Production</option><option>Sandbox</option></select>
    <input name="username" placeholder="Username" />
    <input name="password" type="password" placeholder="Password" />
    <button type="submit">Login</button>
  </form>
</body>
</html>
