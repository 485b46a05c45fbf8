/*
 * Provider settings persisted in the Dynamic Data Store, whose store is created and remapped
 * automatically; the API key may be held encrypted.
 */
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using EPiServer.MarketingAutomationIntegration.Core;
using System;

namespace EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.DataClasses
{
    [EPiServerDataStore(AutomaticallyCreateStore = true, AutomaticallyRemapStore = true)]
    public class HubSpotSettings : IProviderSettings, IDynamicData
    {
        public string ApiKey { get; set; }
        public Identity Id { get; set; }
        public DateTime LastUpdated { get; set; }
    }

}
