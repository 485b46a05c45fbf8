<%@ Application Language="C#" %>
<script runat="server">
    // What the host does at start: creates the connector, lets it register its services in the
    // container, and makes it the active provider.
    void Application_Start(object sender, EventArgs e)
    {
        var container = new StructureMap.Container();
        var provider = new EPiServer.MarketingAutomationIntegration.HubSpotProvider();
        provider.Init(new EPiServer.ServiceLocation.ServiceConfigurationContext(container));
        EPiServer.MarketingAutomationIntegration.Core.WorkingContext.Current.ActiveProvider = provider;
        Application["Container"] = container;
    }
</script>
