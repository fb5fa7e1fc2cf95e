<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SignIn.aspx.cs" Inherits="SignIn" %>
<%-- Stand-in for the hospital system's sign-in, which is not part of this project: a user code, no password. --%>
<!DOCTYPE html>
<html>
<head>
  <title>Sign in</title>
</head>
<body>
  <form method="post">
    User code <input type="text" name="UserCode" />
    <input type="submit" value="Sign in" />
  </form>
</body>
</html>
