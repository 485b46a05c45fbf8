/*
 * Stores and reads the provider settings in the EPiServer Dynamic Data Store and exposes the
 * visitor's tracking cookie through Utilities. The class is registered with the service locator as
 * the IProviderRepository implementation. Each GetTrackingCookie overload reads the same fixed
 * cookie name and ignores its argument.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using EPiServer.MarketingAutomationIntegration.Core;
using EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.Constants;
using EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.DataClasses;
using EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.Interfaces;
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using EPiServer.ServiceLocation;

namespace EPiServer.MarketingAutomationIntegration.HubSpot.Framework
{
    [ExcludeFromCodeCoverage]
    [ServiceConfiguration(ServiceType = typeof(IProviderRepository))]
    public class ProviderRepository : IProviderRepository
    {
        /// <summary>
        /// Gets Tracking Cookie for current visitor.
        /// </summary>
        /// <returns>Cookie value</returns>
        public string GetTrackingCookie()
        {
            // Returns null outside a request or when the cookie is missing or empty.
            return Utilities.GetTrackingCookie(HubSpotConstants.CookieName);
        }

        /// <summary>
        /// Gets Tracking Cookie for current visitor.
        /// </summary>
        /// <returns>Cookie value</returns>
        public string GetTrackingCookie(int objectId)
        {
            return GetTrackingCookie();
        }

        /// <summary>
        /// Gets Tracking Cookie for current visitor.
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns>Cookie value</returns>
        public string GetTrackingCookie(string objectType)
        {
            return GetTrackingCookie();
        }

        /// <summary>
        /// Add or update a cookie.
        /// </summary>
        /// <param name="cookie">CookieName</param>
        /// <param name="value">Value for cookie</param>
        public void UpsertTrackingCookie(string cookie, object value)
        {
            Utilities.UpsertTrackingCookie(cookie, value);
        }

        /// <summary>
        /// Method return the provider settings stored in DDS.
        /// </summary>
        /// <returns>HubSpotSettings</returns>
        public IProviderSettings GetProviderSettings()
        {
            // Loads every stored settings record and returns the first one with a non-null key, or
            // null when none exists; a record with an empty key still matches the filter.
            return DynamicDataStoreFactory.Instance.GetStore<HubSpotSettings>().LoadAll<HubSpotSettings>().FirstOrDefault(x => x.ApiKey != null);
        }

        /// <summary>
        /// Method to delete Provider settings.
        /// </summary>
        /// <param name="Id">Id of DDS object</param>
        public void DeleteProviderSettings(Identity Id)
        {
            // Deletes by identity in the same store that GetProviderSettings reads.
            DynamicDataStoreFactory.Instance.GetStore<HubSpotSettings>().Delete(Id);
        }
    }
}
