/*
 * Bundles the five HubSpot service implementations into one IProviderServices object, so a caller
 * can reach list, profile, program, scoring and authentication services through a single instance.
 * HubSpotProvider.Init maps each of these interfaces to its HubSpot class, and the container
 * builds those classes and passes them to the constructor.
 */
using EPiServer.MarketingAutomationIntegration.Core;
using EPiServer.MarketingAutomationIntegration.Services;
using EPiServer.ServiceLocation;
using System.Diagnostics.CodeAnalysis;

namespace EPiServer.MarketingAutomationIntegration.HubSpot.Services
{
	[ServiceConfiguration(typeof(IProviderServices))]
	[ExcludeFromCodeCoverage] // It is not necessary to cover auto-generated properties for <see cref="IProviderServices"/>
	public class HubSpotProviderService : IProviderServices
	{
		public IAuthenticationService AuthenticationService { get; private set; }
		public IListService ListService { get; private set; }
		public IProfileService ProfileService { get; private set; }
		public IProgramService ProgramService { get; private set; }
		public IScoringService ScoringService { get; private set; }

		/// <summary>
		/// Each argument is stored as given, and the private setters mean these five references
		/// don't change after construction.
		/// </summary>
		public HubSpotProviderService(IListService listService, IProfileService profileService, IProgramService programService, IScoringService scoringService, IAuthenticationService authenticationService)
		{
			this.ListService = listService;
			this.ProfileService = profileService;
			this.ProgramService = programService;
			this.ScoringService = scoringService;
			this.AuthenticationService = authenticationService;
		}
	}
}
