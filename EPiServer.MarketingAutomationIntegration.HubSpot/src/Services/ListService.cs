using EPiServer.MarketingAutomationIntegration.Core;
using EPiServer.MarketingAutomationIntegration.Domain;
using EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.Interfaces;
using EPiServer.MarketingAutomationIntegration.HubSpot.Framework;
using EPiServer.MarketingAutomationIntegration.Services;
using EPiServer.ServiceLocation;
using log4net;
using System.Collections.Generic;

namespace EPiServer.MarketingAutomationIntegration.HubSpot.Services
{
	[ServiceConfiguration(typeof(IListService))]
	public class ListService : IListService
	{
		private ILog _log;
		private ILog Log
		{
			get { return this._log ?? (this._log = LogManager.GetLogger(typeof(ListService))); }
		}

		private IHubSpotManager _hubSpot;
		private IHubSpotManager HubSpotManager
		{
			get { return this._hubSpot ?? (this._hubSpot = new HubSpotManager()); }
		}

		private IWorkingContext _workingContext;
		private IWorkingContext workingContext
		{
			get { return this._workingContext ?? (this._workingContext = WorkingContext.Current); }
		}

		public ListService()
		{
		}

		/// <summary>
		/// Constructor used for testing to initialized the instance with mocked parameters.
		/// </summary>
		/// <param name="log"></param>
		/// <param name="hubSpotManager"></param>
		/// <param name="workingContext"></param>
		internal ListService(ILog log, IHubSpotManager hubSpotManager, IWorkingContext workingContext)
		{
			_log = log;
			_hubSpot = hubSpotManager;
			_workingContext = workingContext;
		}

		/// <summary>
		/// Gets a list of all contact lists defined in the connected HubSpot instance.
		/// </summary>
		public IEnumerable<IDataList> GetContactLists()
		{
			var activeProvider = this.workingContext.ActiveProvider;

			if (activeProvider is HubSpotProvider && activeProvider.IsReady())
			{
				return this.HubSpotManager.GetContactLists();
			}

			return null;
		}

		/// <summary>
		/// Gets a list of all databases defined in the connected HubSpot instance.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<IDataList> GetDatabaseLists()
		{
			return this.HubSpotManager.GetDatabaseLists();
		}

		/// <summary>
		/// Gets the column records for the given list id.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<KeyValuePair<string, string>> GetListColumnRecords(int listId)
		{
			return this.HubSpotManager.GetListColumnRecords(listId);
		}

		/// <summary>
		/// Gets all of the column names for the given list id.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<string> GetListColumns(int listId)
		{
			return this.HubSpotManager.GetListColumns(listId);
		}

		/// <summary>
		/// Gets a list of all databases defined in the connected HubSpot instance.
		/// </summary>
		public IEnumerable<IDataList> GetDatabases()
		{
			return this.HubSpotManager.GetDatabaseLists();
		}

		/// <summary>
		/// Gets a list of all columns part of the given HubSpot list.
		/// </summary>
		public IEnumerable<string> GetFilteredListColumns(int listId)
		{
			return this.GetListColumns(listId);
		}

		/// <summary>
		/// Gets a list of all contact lists defined in the connected HubSpot instance.
		/// </summary>
		public IEnumerable<IDataList> GetLists()
		{
			return this.GetContactLists();
		}
	}
}
