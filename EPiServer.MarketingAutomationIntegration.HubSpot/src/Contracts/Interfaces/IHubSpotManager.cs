/*
 * Defines the operations the HubSpot manager offers: reading stored settings, checking an API key,
 * describing the contact list and database with their columns, and reading or saving contacts.
 * HubSpotManager implements it; its list methods return fixed entries, while the column and
 * contact methods go through the HubSpot service. Unlike the implementation, GetListColumnRecords
 * declares no default for listId, so callers through this interface must pass one.
 */
using EPiServer.MarketingAutomationIntegration.Domain;
using EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.DataClasses;
using System.Collections.Generic;

namespace EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.Interfaces
{
    /// <summary>
    /// In the implementation, ValidateCredentials throws on a null or keyless settings object and
    /// otherwise rethrows any login failure after logging it.
    /// </summary>
    public interface IHubSpotManager
    {
        /// <summary>
        /// Returns HubSpot settings.
        /// </summary>
        HubSpotSettings GetHubSpotSettings();

        /// <summary>
        /// Save records to HubSpot contact table.
        /// </summary>
        /// <param name="fields">fields table to updare contact with.</param>
        void SaveContact(Dictionary<string, string> fields);

        /// <summary>
        /// Validate Credentials.
        /// </summary>
        void ValidateCredentials(HubSpotSettings settings);

        /// <summary>
        /// Implementaion of GetContactLists method of ProviderIntegration class.
        /// Method returns lists.
        /// Note: HubSpot does not support other lists like contact.
        /// </summary>
        IEnumerable<IDataList> GetContactLists();

        /// <summary>
        /// Implementaion of GetDatabaseLists method of ProviderIntegration class.
        /// Method returns database lists.
        /// </summary>
        IEnumerable<IDataList> GetDatabaseLists();

        /// <summary>
        ///  Method returns lis columns for given record in list.
        ///  (does not used)
        /// </summary>
        /// <param name="listId">list Id</param>
        IEnumerable<KeyValuePair<string, string>> GetListColumnRecords(int listId);

        /// <summary>
        /// Returns all columns for given list.
        /// </summary>
        /// <param name="listId">list Id</param>
        IEnumerable<string> GetListColumns(int listId);

        /// <summary>
        /// Get records from HubSpot Contact Database Table.
        /// </summary>
        /// <param name="lookupCriteria">defines criteria to search for in Contact DB Table</param>
        List<KeyValuePair<string, string>> GetContact(Dictionary<string, object> lookupCriteria);

    }
}
