/*
 * Connects the site to the HubSpot API through a service object that is built on demand. Settings
 * are loaded through the provider repository, and their API key is decrypted when it is stored
 * encrypted, then used to construct the service. Each call that needs the API goes through the
 * Service property, which rebuilds the service when it is missing or has no key. Logger and
 * repository are created on first use unless they are injected through the internal constructor.
 * List and database metadata are fixed in code, while columns and contacts come from the service.
 */
using log4net;
using System;
using System.Collections.Generic;
using EPiServer.MarketingAutomation.HubSpotService;
using EPiServer.MarketingAutomation.HubSpotService.Contracts.Interfaces;
using EPiServer.MarketingAutomationIntegration.Domain;
using EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.Constants;
using EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.DataClasses;
using EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.Interfaces;
using EPiServer.MarketingAutomationIntegration.Core;
using EPiServer.MarketingAutomationIntegration.Helpers;
using EPiServer.Framework.Localization;

namespace EPiServer.MarketingAutomationIntegration.HubSpot.Framework
{
    public class HubSpotManager : IHubSpotManager
    {
        private MarketingAutomation.HubSpotService.Contracts.Interfaces.IHubSpotService _service;
        private ILog _log;

        /// <summary>
        /// HubSpotManager constructor
        /// </summary>
        public HubSpotManager()
        {
            // Loading settings sits outside the try, so a repository or decryption failure
            // propagates out of the constructor. Only a failure while building the service is
            // logged and swallowed, which leaves _service null for Service to rebuild later.
            var settings = GetHubSpotSettings();
            if (settings != null && !string.IsNullOrEmpty(settings.ApiKey))
            {
                try
                {
                    _service = new MarketingAutomation.HubSpotService.HubSpotService(settings.ApiKey);
                }
                catch (Exception ex)
                {
                    Log.Error("HubSpotManager constructor: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// HubSpotManager constructor overloaded
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="service"></param>
        /// <param name="repository"></param>
        internal HubSpotManager(ILog logger, MarketingAutomation.HubSpotService.Contracts.Interfaces.IHubSpotService service, IProviderRepository repository)
        {
            // Injected values bypass the lazy defaults of Log and ProviderRepository, which create
            // instances only when these fields are null.
            _log = logger;
            _service = service;
            _providerRepository = repository;
        }

        /// <summary>
        /// Helper method to get provider name from localization file
        /// </summary>
        private string ProviderName => LocalizationService.Current.GetString("/EPiServer/hubspot/providername");

        /// <summary>
        /// Returns HubSpot API service
        /// </summary>
        public MarketingAutomation.HubSpotService.Contracts.Interfaces.IHubSpotService Service
        {
            get
            {

                // Rebuilds the service on access when it is null or has no key, so callers get a
                // service built from the stored settings without calling ValidateService
                // themselves.
                ValidateService();
                return _service;
            }
        }

        /// <summary>
        /// Returns HubSpot logger.
        /// </summary>
        private ILog Log => _log ?? (_log = LogManager.GetLogger(typeof(HubSpotManager)));


        /// <summary>
        /// Backing field, filled by the internal constructor or on first access of
        /// ProviderRepository.
        /// </summary>
        private IProviderRepository _providerRepository;
        /// <summary>
        /// Helper method to get instance of HubSpot provider repository
        /// </summary>
        public IProviderRepository ProviderRepository => _providerRepository ?? (_providerRepository = new ProviderRepository());

        /// <summary>
        /// Implementaion of GetContactLists method of ProviderIntegration class.
        /// Method returns lists.
        /// Note: HubSpot does not support other lists like contact.
        /// </summary>
        public IEnumerable<IDataList> GetContactLists()
        {
            // Fixed single entry; no service call is made.
            return new List<IDataList>()
            {
                new HubSpotDataList()
                {
                    Id = 1,
                    Name = "Contact"
                }
            };
        }

        /// <summary>
        /// Implementaion of GetDatabaseLists method of ProviderIntegration class.
        /// Method returns database lists.
        /// </summary>
        public IEnumerable<IDataList> GetDatabaseLists()
        {
            return new List<IDataList>()
            {
                new HubSpotDataList()
                {
                    // Unlike GetContactLists, this entry has Id 0 and declares support for visitor
                    // groups and dynamic content.
                    Id = 0,
                    Name = HubSpotConstants.DatabaseName,
                    ParentName = "HubSpot.Contact",
                    FeatureSupport = new FeatureSupport()
                    {
                        IsSupportedInVisitorGroups = true,
                        IsSupportedInDynamicContent = true
                    }
                }
            };
        }

        /// <summary>
        ///  Method returns lis columns for given record in list.
        ///  (does not used)
        /// </summary>
        /// <param name="listId">list Id</param>
        public IEnumerable<KeyValuePair<string, string>> GetListColumnRecords(int listId = 0)
        {
            return Service.GetContactDefinition();
        }

        /// <summary>
        /// Returns all columns for given list.
        /// </summary>
        /// <param name="listId">list Id</param>
        public IEnumerable<string> GetListColumns(int listId)
        {
            // Only the keys of the definition pairs are kept, and listId is not consulted, so
            // every list id gives the same columns.
            var contactDefinition = Service.GetContactDefinition();
            var columns = new List<string>();
            foreach (var item in contactDefinition)
            {
                columns.Add(item.Key);
            }
            return columns;
        }

        /// <summary>
        /// Returns HubSpot settings.
        /// </summary>
        public HubSpotSettings GetHubSpotSettings()
        {
            try
            {
                Log.Info("HubSpotSettings started.");
                var hubSpotSettings = ProviderRepository.GetProviderSettings() as HubSpotSettings;
                if (hubSpotSettings != null)
                {
                    // The key is decrypted in place on the loaded object, with the localized
                    // provider name passed to SecurityHelper.Unprotect; a key not judged encrypted
                    // is returned as stored.
                    if (SecurityHelper.IsEncrypted(hubSpotSettings.ApiKey))
                    {
                        hubSpotSettings.ApiKey = SecurityHelper.Unprotect(ProviderName, hubSpotSettings.ApiKey);
                    }
                }
                return hubSpotSettings;
            }
            catch (Exception ex)
            {
                Log.Error($"HubSpotSettings Error - {ex.Message}");
                // Rethrows after logging and keeps the original stack trace; the finally block
                // still logs the end message.
                throw;
            }
            finally
            {
                Log.Info("HubSpotSettings Ended.");
            }
        }

        /// <summary>
        /// Method to make new instance of HubSpot service if it is null or has no apikey.
        /// </summary>
        internal void ValidateService(HubSpotSettings credentials = null)
        {
            // The service is replaced only when it is absent or its hapikey is empty, so an
            // existing service with a key is kept even when different credentials are passed.
            if (_service == null || (_service != null && string.IsNullOrEmpty(_service.hapikey)))
            {
                // Explicit credentials take precedence, which lets ValidateCredentials build a
                // service from settings that are not yet stored.
                var settings = credentials ?? GetHubSpotSettings();
                if (settings != null && !string.IsNullOrEmpty(settings.ApiKey))
                {
                    _service = new MarketingAutomation.HubSpotService.HubSpotService(settings.ApiKey);
                }
                else if (settings == null)
                {
                    // Reached only when no settings exist at all; settings that are present but
                    // have an empty key leave _service as it was.
                    _service = new MarketingAutomation.HubSpotService.HubSpotService();
                }

            }
        }

        /// <summary>
        /// Get records from HubSpot Contact Database Table.
        /// </summary>
        /// <param name="lookupCriteria">defines criteria to search for in Contact DB Table</param>
        public List<KeyValuePair<string, string>> GetContact(Dictionary<string, object> lookupCriteria)
        {
            return Service.GetContact(lookupCriteria);
        }

        /// <summary>
        /// Save records to HubSpot contact table.
        /// </summary>
        /// <param name="fields">fields table to updare contact with.</param>
        public void SaveContact(Dictionary<string, string> fields)
        {
            Service.SaveContact(fields);
        }

        /// <summary>
        /// Validate Credentials.
        /// </summary>
        public void ValidateCredentials(HubSpotSettings settings)
        {
            // The null check sits before the try, so this exception is neither logged nor
            // bracketed by the start and end log messages.
            if (settings == null)
            {
                throw new NullReferenceException("Invalid HubSpot Settings.");
            }
            try
            {
                Log.Info("ValidateCredentials started.");
                if (string.IsNullOrEmpty(settings.ApiKey))
                {
                    // Thrown inside the try, so the catch logs it and then rethrows it to the
                    // caller.
                    throw new Exception(" ApiKey is required. ");
                }

                ValidateService(settings);
                // Login receives the key from the passed settings even when ValidateService kept
                // an existing service that has its own key.
                Service.Login(settings.ApiKey);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                throw;
            }
            finally
            {
                Log.Info("ValidateCredentials Ended.");
            }
        }
    }
}
