<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="get_news.aspx.cs" Inherits="melsavio.get_news" %>
<!DOCTYPE html>
<html>
<head>
    <title>get_news</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
