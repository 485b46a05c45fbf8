/*
 * Plain data holder for one list entry, filled by HubSpotManager for its contact and database
 * lists.
 */
using EPiServer.MarketingAutomationIntegration.Domain;

namespace EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.DataClasses
{
    public class HubSpotDataList : IDataList
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ParentName { get; set; }

        public FeatureSupport FeatureSupport { get; set; }
    }
}
