<%@ Page Language="C#" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="EPiServer.MarketingAutomationIntegration.Core" %>
<script runat="server">
    // What the host shows of the active provider and of the current visitor.
    protected IProvider Provider = WorkingContext.Current.ActiveProvider;
    protected IProviderServices Services;
    protected EPiServer.MarketingAutomationIntegration.Domain.Profile VisitorProfile;

    void Page_Load(object sender, EventArgs e)
    {
        Services = ((StructureMap.IContainer)Application["Container"]).GetInstance<IProviderServices>();
        VisitorProfile = Services.ProfileService.GetCurrentProfile();
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Visitor</title></head>
<body>
    <p>Provider: <%: Provider.Name %>, ready: <%: Provider.IsReady() %></p>
    <p>Dashboard: <%: Provider.GetDashboardUrl() %></p>
    <p>Lists: <%: string.Join(", ", (Services.ListService.GetContactLists() ?? Enumerable.Empty<EPiServer.MarketingAutomationIntegration.Domain.IDataList>()).Select(l => l.Name)) %></p>
    <p>Databases: <%: string.Join(", ", Services.ListService.GetDatabases().Select(l => l.ParentName)) %></p>
    <p>Columns: <%: string.Join(", ", Services.ListService.GetListColumns(0)) %></p>
    <% if (VisitorProfile == null) { %>
    <p>No profile for this visitor.</p>
    <% } else { %>
    <p>Profile <%: VisitorProfile.Id %>: <%: VisitorProfile.Email %></p>
    <ul><% foreach (var column in VisitorProfile.Columns) { %><li><%: column.Key %> = <%: column.Value %></li><% } %></ul>
    <p>Score: <%: string.Join(", ", Services.ScoringService.GetScoringForProfile(VisitorProfile, 10000).SelectMany(m => m.ScoreComponents).Select(c => c.Key + " " + c.Value)) %></p>
    <% } %>
    <p><a href="Settings.aspx">Settings</a> | <a href="Form.aspx">Form</a></p>
</body>
</html>
