<%@ Page Language="C#" %>
<%@ Import Namespace="System.Xml" %>
<%@ Import Namespace="EPiServer.MarketingAutomationIntegration.Core" %>
<script runat="server">
    // A form mapped to HubSpot/Contact: its posted fields become the form's XML instance.
    void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack) return;
        var data = new XmlDocument();
        var instance = data.AppendChild(data.CreateElement("instance"));
        foreach (var field in new[] { "email", "firstname", "hubspotscore" })
        {
            instance.AppendChild(data.CreateElement(field)).InnerText = Request.Form[field];
        }
        var formData = new EPiServer.XForms.XFormData { Data = data, MarketingAutomationData = "HubSpot/Contact" };
        try
        {
            WorkingContext.Current.ActiveProvider.ProcessXFormData(this, new EPiServer.XForms.Util.XFormDataEventArgs(formData));
            message.InnerText = "Thank you.";
        }
        catch (Exception ex)
        {
            message.InnerText = ex.Message;
        }
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Contact form</title></head>
<body>
    <p id="message" runat="server"></p>
    <form method="post" runat="server">
        <p>Email <input name="email" /></p>
        <p>First name <input name="firstname" /></p>
        <p>HubSpot score <input name="hubspotscore" /></p>
        <p><input type="submit" value="Send" /></p>
    </form>
    <p><a href="Default.aspx">Visitor page</a></p>
</body>
</html>
