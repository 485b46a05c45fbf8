using EPiServer.MarketingAutomationIntegration.Core;
using EPiServer.MarketingAutomationIntegration.Domain;
using EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.Interfaces;
using EPiServer.MarketingAutomationIntegration.HubSpot.Framework;
using EPiServer.MarketingAutomationIntegration.Services;
using EPiServer.ServiceLocation;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace EPiServer.MarketingAutomationIntegration.HubSpot.Services
{
	/// <summary>
	/// Service for all profile operations regarding the HubSpot integration.
	/// </summary>
	[ServiceConfiguration(typeof(IProfileService))]
	public class ProfileService : IProfileService
	{
		private IProviderRepository _providerRepository;
		private IProviderRepository ProviderRepository
		{
			get { return _providerRepository ?? (_providerRepository = new ProviderRepository()); }
		}

		private IHubSpotManager _hubSpotManager;
		private IHubSpotManager HubSpotManager
		{
			get { return _hubSpotManager ?? (_hubSpotManager = new HubSpotManager()); }
		}

		private ILog _log;
		private ILog Log
		{
			get { return _log ?? (_log = LogManager.GetLogger(typeof(ProfileService))); }
		}

		public ProfileService()
		{
		}

		/// <summary>
		/// Constructor used in testing to initialized the instance with mocked parameters.
		/// </summary>
		/// <param name="log"></param>
		/// <param name="providerRepository"></param>
		/// <param name="hubSpotManager"></param>
		internal ProfileService(ILog log, IProviderRepository providerRepository, IHubSpotManager hubSpotManager)
		{
			this._log = log;
			this._providerRepository = providerRepository;
			this._hubSpotManager = hubSpotManager;
		}

		/// <summary>
		/// Associates a profile as a member of a given list
		/// </summary>
		/// <param name="listId"></param>
		/// <param name="profileId"></param>
		/// <returns></returns>
		[ExcludeFromCodeCoverage] // Unable to cover all non-throw positive scenarios
		public bool AddProfileToList(int listId, long profileId)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Creates a profile in the database of the connected provider
		/// </summary>
		/// <param name="newProfile">The profile with which to populate the profile created on the connected provider instance</param>
		/// <returns>The identifier for the newly created profile in the connected provider instance</returns>
		[ExcludeFromCodeCoverage] // Unable to cover all non-throw positive scenarios
		public string CreateProfile(Profile newProfile)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Gets a reference to the current profile as determined by the current provider's tracking mechanism.
		/// (i.e. Cookie, Session, Tracking ID, etc.)
		/// </summary>
		/// <returns>A reference to the current profile</returns>
		public Profile GetCurrentProfile()
		{
			var profileIdentifier = this.ProviderRepository.GetTrackingCookie();
			if (profileIdentifier == null) // No profile to grab
			{
				return null;
			}

			var profileCriteria = new Dictionary<string, object>() { { "email", profileIdentifier } };
			var hubSpotContact = this.HubSpotManager.GetContact(profileCriteria);
			if (hubSpotContact != null && hubSpotContact.Any())
			{
				var profileAttributes = new Dictionary<string, object>();
				string resultEmail = string.Empty;
				long resultVid = 0;
				
				foreach (var kvp in hubSpotContact)
				{
					profileAttributes.Add(kvp.Key, kvp.Value);
	
					if (kvp.Key.ToLower() == "email")
					{
						resultEmail = kvp.Value;
					}
					if (kvp.Key.ToLower() == "vid")
					{
						long.TryParse(kvp.Value, out resultVid);
					}
				}
				return new Profile
				{
					Id = resultVid,
					Email = resultEmail,
					Columns = profileAttributes
				};
			}
			return null;
		}
		

		/// <summary>
		/// Gets a reference to the current profile as determined by the given list.
		/// </summary>
		/// <param name="sourceId"></param>
		/// <returns></returns>
		/// <remarks>
		/// Unlike <see cref="GetCurrentProfile"/>, this method is expected to get the profile
		/// using the list supplied, instead of the tracking ID or cookie.  Typically, GetCurrentProfile
		/// is used when the profile is expected to already exist in the remote instance, and GetCurrentProfileFromSource is
		/// used when the profile is not expected to exist in the remote instance.
		/// </remarks>
		public Profile GetCurrentProfileFromSource(int sourceId)
		{
			return this.GetCurrentProfile();
		}

		/// <summary>
		/// Gets a reference to a profile with the given identifier in a given list
		/// </summary>
		/// <param name="databaseId">The list to search in</param>
		/// <param name="profileId">The identifier of the profile to search for</param>
		/// <returns></returns>
		[ExcludeFromCodeCoverage] // Unable to cover all non-throw positive scenarios
		public Profile GetProfile(int databaseId, long profileId)
		{
			throw new NotImplementedException();
		}
		
		/// <summary>
		/// Marks a profile as "opted in" for email delivery
		/// </summary>
		/// <param name="databaseId"></param>
		/// <param name="profileId"></param>
		/// <returns></returns>
		[ExcludeFromCodeCoverage] // Unable to cover all non-throw positive scenarios
		public bool OptInProfile(int databaseId, long profileId)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Marks a profile as "opted out" of email delivery
		/// </summary>
		/// <param name="databaseId"></param>
		/// <param name="profileId"></param>
		/// <returns></returns>
		[ExcludeFromCodeCoverage] // Unable to cover all non-throw positive scenarios
		public bool OptOutProfile(int databaseId, long profileId)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Removes a profile from the provider
		/// </summary>
		/// <param name="databaseId">The ID of the database that contains the profile to delete</param>
		/// <param name="profileId">The ID of the profile to delete</param>
		/// <returns>true if the profile was successfully removed; otherwise false</returns>
		[ExcludeFromCodeCoverage] // Unable to cover all non-throw positive scenarios
		public bool RemoveProfile(int databaseId, long profileId)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Updates a given profile   
		/// </summary>
		/// <param name="databaseId">The list to where the profile to update resides</param>
		/// <param name="profileId">The identifier of the profile to update</param>
		/// <param name="fieldsToUpdate">A dictionary containing the fields and their associated values to update</param>
		/// <param name="addMissingColumns">If <c>true</c>, finds any fields that are defined in the dictionary parameter
		/// that are not columns in the target provider, and adds them before trying to populate them on the profile.
		/// </param>
		/// <returns><c>true</c>, if successful.  If addMissingColumns was <c>false</c>, the profile will not be updated.  Otherwise,
		/// the profile will be created with no associated values if the columns could not be created.</returns>
		[ExcludeFromCodeCoverage] // Unable to cover all non-throw positive scenarios
		public bool UpdateProfile(int databaseId, long profileId, Dictionary<string, object> fieldsToUpdate, bool addMissingColumns)
		{
			throw new NotImplementedException();
		}
	}
}
