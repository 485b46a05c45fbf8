/*
 * Declares a contract for reading and upserting a tracking cookie and loading provider settings.
 */
using EPiServer.MarketingAutomationIntegration.Core;
using System;

namespace EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.Interfaces
{
    public interface IProviderRepository
    {
        String GetTrackingCookie();
        /// <summary>
        /// The value is an untyped Object, so each implementation decides how to store it.
        /// </summary>
        void UpsertTrackingCookie(String cookie, Object value);
        IProviderSettings GetProviderSettings();
    }
}
