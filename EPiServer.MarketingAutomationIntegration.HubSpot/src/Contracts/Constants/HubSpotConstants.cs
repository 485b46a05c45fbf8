/*
 * Holds the contact database name and the tracking cookie name.
 */
namespace EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.Constants
{
    public class HubSpotConstants
    {
       public const string DatabaseName = "Contact";
       public const string CookieName = "_hubspotmai_trk";
    }
}
