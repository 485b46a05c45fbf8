/*
 * Backs IAuthenticationService for the HubSpot integration; HubSpotProvider.Init maps the
 * interface to this class, and the class keeps no state.
 */
using EPiServer.MarketingAutomationIntegration.Services;
using EPiServer.ServiceLocation;
using System;
using System.Diagnostics.CodeAnalysis;

namespace EPiServer.MarketingAutomationIntegration.HubSpot.Services
{
	[ExcludeFromCodeCoverage]
	[ServiceConfiguration(typeof(IAuthenticationService))]
	public class AuthenticationService : IAuthenticationService
	{
		public string GetOAuthToken(bool ignoreCache)
		{
			throw new System.NotImplementedException();
		}
	}
}
