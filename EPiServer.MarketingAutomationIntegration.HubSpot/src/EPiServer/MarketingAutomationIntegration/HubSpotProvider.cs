using EPiServer.Framework.Localization;
using EPiServer.MarketingAutomationIntegration.Core;
using EPiServer.MarketingAutomationIntegration.Helpers;
using EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.Constants;
using EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.DataClasses;
using EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.Interfaces;
using EPiServer.MarketingAutomationIntegration.HubSpot.Framework;
using EPiServer.MarketingAutomationIntegration.HubSpot.Services;
using EPiServer.ServiceLocation;
using EPiServer.XForms;
using EPiServer.XForms.Util;
using log4net;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;

namespace EPiServer.MarketingAutomationIntegration
{
	[ServiceConfiguration(typeof(IProvider), Lifecycle = ServiceInstanceScope.Singleton)]
	public class HubSpotProvider : ProviderBase
	{
		private const string ProviderName = "HubSpot";

		private IHubSpotManager _hubSpotManager;
		private IHubSpotManager HubSpotManager
		{
			get { return this._hubSpotManager ?? (this._hubSpotManager = new HubSpotManager()); }
		}
		private ILog _log;
		private ILog Log
		{
			get { return this._log ?? (this._log = LogManager.GetLogger(typeof(HubSpotProvider))); }
		}
		private IProviderRepository _providerRepository;
		private IProviderRepository ProviderRepository
		{
			get { return this._providerRepository ?? (this._providerRepository = new ProviderRepository()); }
		}

		public HubSpotProvider()
		{
		}

		/// <summary>
		/// Constructor used in testing to initialized the instance with mocked parameters.
		/// </summary>
		/// <param name="logMock"></param>
		/// <param name="providerRepositoryMock"></param>
		/// <param name="hubSpotManagerMock"></param>
		internal HubSpotProvider(ILog logMock, IProviderRepository providerRepositoryMock, IHubSpotManager hubSpotManagerMock)
		{
			this._log = logMock;
			this._providerRepository = providerRepositoryMock;
			this._hubSpotManager = hubSpotManagerMock;
		}

		/// <summary>
		/// Gets the URL that goes to the HubSpot dashboard for this instance.
		/// </summary>
		/// <returns></returns>
		public override string GetDashboardUrl()
		{
			var hubSpotSettings = (this.Settings as HubSpotSettings);
			if (hubSpotSettings != null && !string.IsNullOrEmpty(hubSpotSettings.ApiKey))
			{
				// User is already authenticated, link to Hubspot
				return "https://login.hubspot.com/login/";
			}
			else
			{
				// User is not authenticated, link to internal settings page
				// Set the host correctly with the correct port number for Hubspot
				var currentUri = new Uri(HttpContext.Current.Request.Url.ToString());
				var host = currentUri.Scheme + "://" + currentUri.Host + ":" + currentUri.Port;

				var settingsUrl = ModuleHelper.GetConnectorSettingsUrlString();

				return string.Format("{0}{1}", host, settingsUrl);
			}
		}

		/// <summary>
		/// Gets the Web Tracking Code used to track profile behavior
		/// </summary>
		/// <returns>Web Tracking Code</returns>
		public override string GetWebTrackingCode()
		{
			return string.Empty;
		}

		public override void Init(ServiceConfigurationContext serviceConfigurationContext)
		{
			Log.InfoFormat("Init HubSpot provider with its Context and Services");

			serviceConfigurationContext.StructureMap().Configure(sp =>
			{
				sp.For<Services.IListService>().Use<ListService>();
				sp.For<Services.IProfileService>().Use<ProfileService>();
				sp.For<Services.IProgramService>().Use<ProgramService>();
				sp.For<Services.IScoringService>().Use<ScoringService>();
				sp.For<Services.IAuthenticationService>().Use<AuthenticationService>();
				sp.For<IProviderServices>().Use<HubSpotProviderService>();
				sp.For<IProviderRepository>().Use<ProviderRepository>();
			});

			var settings = this.Settings;
		}

		/// <summary>
		/// Gets whether the provider has been sufficiently configured to support operation
		/// </summary>
		public override bool IsReady()
		{
			var hubSpotSettings = (this.Settings as HubSpotSettings);
			return hubSpotSettings != null
				&& !string.IsNullOrWhiteSpace(hubSpotSettings.ApiKey);
		}

		/// <summary>
		/// Get the name of this provider
		/// </summary>
		public override string Name
		{
			get
			{
				return LocalizationService.Current.GetString("/EPiServer/hubspot/providername");
			}
		}

		public override void ProcessXFormData(object sender, XFormDataEventArgs e)
		{
			var formdata = e.FormData;

			var automationData = GetAutomationData(formdata);
			if (String.IsNullOrEmpty(automationData) ||
				automationData.IndexOf('/') <= 0)
			{
				Log.Debug("Current XForm post does not belong to HubSpot, do nothing");
				return;
			}

			string cookieValue = string.Empty;
			var attributes = new Dictionary<string, string>();
			// The node that represents the form being submitted is located right on instance of the xml
			var columns = ((XmlNode)formdata.Data).SelectSingleNode("//instance");
			if (columns != null)
			{
				foreach (XmlNode tag in columns.ChildNodes)
				{
					//Transform specific naming convention used by forms to web form 2.0
					//Jira issue for using web form 2.0: MAIQ-832
					var columnName = tag.Name.Replace("__", "~")
											 .Replace("_", " ")
											 .Replace("~", "_");

					attributes.Add(columnName, tag.InnerText);
				}
			}

			var emailKvp = attributes.FirstOrDefault(kv => kv.Key.Equals("email", StringComparison.InvariantCultureIgnoreCase));

			if (!emailKvp.Equals(default(KeyValuePair<string, string>)))
			{
				if (String.IsNullOrEmpty(emailKvp.Value))
				{
					attributes.Remove(emailKvp.Key);
				}
				else if (!StringHelper.IsValidEmail(emailKvp.Value))
				{
					throw new ArgumentException("Could not submit form, email of profile is invalid.", "email");
				}
				else // If email format is valid, then set remember cookie to use when connecting via API
				{
					cookieValue = emailKvp.Value;
				}
			}

			PushDataToConnector(attributes, cookieValue);
		}

		public virtual string GetAutomationData(XFormData formData)
		{
			return GetMarketingAutomationDataFromXForm(formData);
		}

		public virtual void PushDataToConnector(Dictionary<string, string> profileAttributes, string cookieValue = null)
		{
			HubSpotManager.SaveContact(profileAttributes);
			ProviderRepository.UpsertTrackingCookie(HubSpotConstants.CookieName, cookieValue);
		}

		public override IProviderSettings Settings
		{
			get
			{
				return HubSpotManager.GetHubSpotSettings();
			}
		}

		public virtual void ValidateProviderSettings(IProviderSettings settings)
		{
			var hubSpotSettings = settings as HubSpotSettings;
			this.HubSpotManager.ValidateCredentials(hubSpotSettings);
		}

		/// <summary>
		/// Saves the connection settings for this provider
		/// </summary>
		/// <param name="settings">The settings object to save</param>
		/// <returns>The saved IProviderSettings object</returns>
		public override IProviderSettings SaveSettings(IProviderSettings settings)
		{
			Log.InfoFormat("HubSpot settings have been submitted.");
			var hubSpotSettings = settings as HubSpotSettings;

			if (hubSpotSettings == null)
			{
				throw new NullReferenceException(String.Format("Settings cannot be null for {0} Provider", this.Name));
			}

			this.ValidateProviderSettings(hubSpotSettings);
			hubSpotSettings.ApiKey = SecurityHelper.Protect(this.Name, hubSpotSettings.ApiKey);
			hubSpotSettings.LastUpdated = DateTime.Now;
			Log.InfoFormat("HubSpot settings have been passed to base Save settings.");
			return base.SaveSettings(hubSpotSettings);
		}

		/// <summary>
		/// Saves an object (i.e. profile or form) to the provider.
		/// ObjectType refers to the SessionProperty to track (i.e <see cref="Core.Constants.SessionProperties.ProfileToSave"/>,
		/// <see cref="Core.Constants.SessionProperties.FormToSave"/>, <see cref="Core.Constants.SessionProperties.ProfileToUpdate"/>)
		/// </summary>
		public override object SaveObject(Dictionary<string, string> profileAttributes, string objectType, int listId = 0, string formName = "")
		{
			var vid = string.Empty;
			try
			{
				HubSpotManager.SaveContact(profileAttributes);
				if (profileAttributes.ContainsKey("email") && profileAttributes["email"] != null && profileAttributes["email"] != string.Empty)
				{
					vid = profileAttributes["email"];
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex.Message);
				throw;
			}
			return vid;
		}

		/// <summary>
		/// Tracks a profile using a cookie
		/// </summary>
		/// <param name="cookieValue"></param>
		/// <param name="objectType"></param>
		public override void UpsertTrackingCookie(string cookieValue, string objectType = "")
		{
			ProviderRepository.UpsertTrackingCookie(HubSpotConstants.CookieName, cookieValue);
		}
	}
}
