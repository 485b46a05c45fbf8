/*
 * One property/value pair of a contact, as PropToJSON writes it into the properties package.
 */
namespace EPiServer.MarketingAutomation.HubSpotService.Contracts.Helpers
{
    public class props
    {
        public string property;
        public string value;

        public props(string property, string value)
        {
            this.property = property;
            this.value = value;
        }
    }
}
