<%@ Page Language="C#" %>
<%@ Register TagPrefix="hubspot" TagName="Settings" Src="~/Views/Admin/Settings.ascx" %>
<!DOCTYPE html>
<html>
<head><title>HubSpot settings</title></head>
<body>
    <form runat="server">
        <hubspot:Settings runat="server" />
    </form>
    <p><a href="Default.aspx">Visitor page</a></p>
</body>
</html>
