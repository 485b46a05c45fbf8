/*
 * Stand-in for the marketing-automation core that loads a connector: the provider contract and
 * its base class, the provider's settings and services, the working context that holds the
 * active provider, and the base class of a connector's user controls.
 */
using System.Collections.Generic;
using System.Web.UI;
using EPiServer.Data.Dynamic;
using EPiServer.Framework.Localization;
using EPiServer.MarketingAutomationIntegration.Services;
using EPiServer.ServiceLocation;
using EPiServer.XForms;
using EPiServer.XForms.Util;

namespace EPiServer.MarketingAutomationIntegration.Core
{
    public interface IProviderSettings
    {
    }

    public interface IProvider
    {
        string Name { get; }

        IProviderSettings Settings { get; }

        void Init(ServiceConfigurationContext serviceConfigurationContext);

        bool IsReady();

        string GetDashboardUrl();

        string GetWebTrackingCode();

        IProviderSettings SaveSettings(IProviderSettings settings);

        void ProcessXFormData(object sender, XFormDataEventArgs e);

        object SaveObject(Dictionary<string, string> profileAttributes, string objectType, int listId = 0, string formName = "");

        void UpsertTrackingCookie(string cookieValue, string objectType = "");
    }

    public abstract class ProviderBase : IProvider
    {
        public abstract string Name { get; }

        public abstract IProviderSettings Settings { get; }

        public abstract void Init(ServiceConfigurationContext serviceConfigurationContext);

        public abstract bool IsReady();

        public abstract string GetDashboardUrl();

        public abstract string GetWebTrackingCode();

        public abstract void ProcessXFormData(object sender, XFormDataEventArgs e);

        public abstract object SaveObject(Dictionary<string, string> profileAttributes, string objectType, int listId = 0, string formName = "");

        public abstract void UpsertTrackingCookie(string cookieValue, string objectType = "");

        /// <summary>
        /// Stores the settings in the data store and returns them.
        /// </summary>
        public virtual IProviderSettings SaveSettings(IProviderSettings settings)
        {
            DynamicDataStoreFactory.Instance.GetStore(settings.GetType()).Save((IDynamicData)settings);
            return settings;
        }

        /// <summary>
        /// Returns the form's mapping when it maps to this provider, such as HubSpot/Contact, else
        /// an empty string.
        /// </summary>
        protected string GetMarketingAutomationDataFromXForm(XFormData formData)
        {
            var data = formData.MarketingAutomationData;
            return data != null && data.StartsWith(Name + "/") ? data : string.Empty;
        }
    }

    public interface IProviderServices
    {
        IAuthenticationService AuthenticationService { get; }

        IListService ListService { get; }

        IProfileService ProfileService { get; }

        IProgramService ProgramService { get; }

        IScoringService ScoringService { get; }
    }

    public interface IWorkingContext
    {
        IProvider ActiveProvider { get; }
    }

    public class WorkingContext : IWorkingContext
    {
        public static WorkingContext Current { get; } = new WorkingContext();

        public IProvider ActiveProvider { get; set; }
    }

    public class UserControlBase : UserControl
    {
        public string Translate(string key)
        {
            return LocalizationService.Current.GetString(key);
        }
    }
}

namespace EPiServer.MarketingAutomationIntegration.Core.Enums
{
    public enum ProgramStatus
    {
    }
}
