using EPiServer.Framework.Localization;
using EPiServer.MarketingAutomationIntegration.Domain;
using EPiServer.MarketingAutomationIntegration.Services;
using EPiServer.ServiceLocation;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace EPiServer.MarketingAutomationIntegration.HubSpot.Services
{
	[ServiceConfiguration(typeof(IScoringService))]
	public class ScoringService : IScoringService
	{
		private const int ScoringModelId = 10000;
		private readonly string ScoringModelName = LocalizationService.Current.GetString("/EPiServer/hubspot/visitorgroups/criteria/scoring/scoringmodelname");
		private readonly string TotalScoreKey = LocalizationService.Current.GetString("/EPiServer/hubspot/visitorgroups/criteria/scoring/scoretype/totalscore");

		private ILog _log;
		private ILog Log
		{
			get { return _log ?? (_log = LogManager.GetLogger(typeof(ScoringService))); }
		}

		public ScoringService()
		{
		}

		/// <summary>
		/// Constructor used in testing to initialized the instance with mocked parameters.
		/// </summary>
		/// <param name="log"></param>
		internal ScoringService(ILog log)
		{
			_log = log;
		}

		/// <summary>
		/// Returns the pre-defined scoring model.
		/// </summary>
		public IEnumerable<ScoringModel> GetAllScoringModels()
		{
			return new List<ScoringModel> { new ScoringModel { Name = ScoringModelName, Id = ScoringModelId } };
		}

		/// <summary>
		/// Returns the pre-defined Total score option.
		/// </summary>
		public IEnumerable<KeyValuePair<string, string>> GetAllScoringTypes()
		{
			return new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(TotalScoreKey, LocalizationService.Current.GetString("/EPiServer/hubspot/visitorgroups/criteria/scoring/scoretype/totalscore")) };
		}

		/// <summary>
		/// Retrieves the scoring value for a given scoring model ID in a given profile.
		/// </summary>
		public IEnumerable<ScoringModelValues> GetScoringForProfile(Profile profile, int modelId)
		{
			if (profile == null || profile.Columns == null)
			{
				return Enumerable.Empty<ScoringModelValues>();
			}

			object scoringColumnValue;
			if (!profile.Columns.TryGetValue("hubspotscore", out scoringColumnValue))
			{
				return Enumerable.Empty<ScoringModelValues>();
			}
			
			var scoreComponentValueList = new List<ScoreComponentValue> { new ScoreComponentValue { Key = TotalScoreKey, Value = scoringColumnValue.ToString() } };

			return new List<ScoringModelValues>
			{
				new ScoringModelValues
				{
					Name = ScoringModelName,
					Id = ScoringModelId,
					ScoreComponents = scoreComponentValueList
				}
			};
		}

		/// <summary>
		/// Retrieves the predefined scoring ranks for the overview score in HubSpot.
		/// </summary>
		[ExcludeFromCodeCoverage] // Unable to cover all non-throw positive scenarios
		public IEnumerable<KeyValuePair<string, string>> GetScoringRank(string scoringModelId)
		{
			throw new NotImplementedException();
		}
	}
}
