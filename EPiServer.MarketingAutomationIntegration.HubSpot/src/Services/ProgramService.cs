/*
 * Backs IProgramService for the HubSpot integration; HubSpotProvider.Init maps the interface to
 * this class. The class has no fields or constructor dependencies, so the container builds it with
 * the default constructor, and every instance behaves the same.
 */
using EPiServer.MarketingAutomationIntegration.Core.Enums;
using EPiServer.MarketingAutomationIntegration.Domain;
using EPiServer.MarketingAutomationIntegration.Services;
using EPiServer.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace EPiServer.MarketingAutomationIntegration.HubSpot.Services
{
	[ExcludeFromCodeCoverage] // Unable to cover all non-throw positive scenarios
	[ServiceConfiguration(typeof(IProgramService))]
	public class ProgramService : IProgramService
	{
		public void CreateProgram(IProgram newProgram)
		{
			throw new NotImplementedException();
		}

		public IEnumerable<IProgram> GetAllPrograms()
		{
			throw new NotImplementedException();
		}

		public IEnumerable<IInProgram> GetProgramsByProfileAndStatus(Profile profile, ProgramStatus status)
		{
			throw new NotImplementedException();
		}                           

		public IEnumerable<IProgram> GetProgramsByStatus(ProgramStatus status)
		{
			throw new NotImplementedException();
		}
	}
}
