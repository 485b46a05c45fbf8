/*
 * The HubSpot contacts API as the connector calls it; HubSpotService implements it.
 */
namespace EPiServer.MarketingAutomation.HubSpotService.Contracts.Interfaces
{
    using System.Collections.Generic;

    public interface IHubSpotService
    {
        string hapikey { get; set; }

        void Login(string hapikey);

        void Logout();

        List<KeyValuePair<string, string>> GetContactDefinition();

        List<KeyValuePair<string, string>> GetContact(Dictionary<string, object> lookupCriteria);

        void SaveContact(Dictionary<string, string> fields);
    }
}
