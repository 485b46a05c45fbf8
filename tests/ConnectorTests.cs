using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml;
using EPiServer.MarketingAutomationIntegration;
using EPiServer.MarketingAutomationIntegration.Core;
using EPiServer.MarketingAutomationIntegration.Domain;
using EPiServer.MarketingAutomationIntegration.HubSpot.Contracts.DataClasses;
using EPiServer.MarketingAutomationIntegration.HubSpot.Framework;
using EPiServer.MarketingAutomationIntegration.HubSpot.Services;
using EPiServer.ServiceLocation;
using EPiServer.XForms;
using EPiServer.XForms.Util;
using Xunit;

namespace Tests
{
    [Collection("HubSpot")]
    public class ConnectorTests
    {
        public ConnectorTests()
        {
            var repository = new ProviderRepository();
            HubSpotSettings stored;
            // Settings are deleted one at a time until none is found, since GetProviderSettings
            // returns a single settings object; a leftover from an earlier test would otherwise
            // make an unconfigured provider ready.
            while ((stored = repository.GetProviderSettings() as HubSpotSettings) != null)
            {
                repository.DeleteProviderSettings(stored.Id);
            }
            // Cleared so that ListService never sees a provider set by another test.
            WorkingContext.Current.ActiveProvider = null;
        }

        private static HubSpotProvider ReadyProvider()
        {
            // SaveSettings also checks the key (see EmptyOrWrongKeyIsRefusedAndNotStored), so a
            // StandIn.Key that is refused would make this throw.
            new HubSpotProvider().SaveSettings(new HubSpotSettings { ApiKey = StandIn.Key });
            return new HubSpotProvider();
        }

        /// <summary>
        /// Runs the call inside a request to http://127.0.0.1/ that carries the given cookie.
        /// </summary>
        private static HttpContext InRequest(Action call, string trackingCookie = null)
        {
            // An empty file name and query string are enough for the request, and response output
            // goes to a StringWriter that nothing reads.
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            if (trackingCookie != null)
            {
                context.Request.Cookies.Add(new HttpCookie("_hubspotmai_trk", trackingCookie));
            }
            // Set before the call and reset in finally even when the call throws, so a failing
            // test leaves no request behind for the next one.
            HttpContext.Current = context;
            try
            {
                call();
            }
            finally
            {
                HttpContext.Current = null;
            }
            // The context is returned after HttpContext.Current is cleared; its Response.Cookies
            // still hold what the call set.
            return context;
        }

        /// <summary>
        /// The mapping goes into MarketingAutomationData, so passing null, or any value that
        /// doesn't start with "HubSpot/", gives a form that isn't mapped to this provider.
        /// </summary>
        private static XFormDataEventArgs Form(string mapping, string email, string firstname)
        {
            var data = new XmlDocument();
            data.LoadXml("<instance><email/><firstname/></instance>");
            data.DocumentElement["email"].InnerText = email;
            data.DocumentElement["firstname"].InnerText = firstname;
            return new XFormDataEventArgs(new XFormData { Data = data, MarketingAutomationData = mapping });
        }

        private static Profile ProfileOf(string email)
        {
            var profileService = new ProfileService();
            Profile profile = null;
            // The e-mail is sent as the tracking cookie, so GetCurrentProfile finds the contact by
            // it; a null e-mail sends no cookie because InRequest skips it.
            InRequest(() => profile = profileService.GetCurrentProfile(), email);
            return profile;
        }

        [Fact]
        public void SettingsAreValidatedStoredProtectedAndReadBack()
        {
            var provider = ReadyProvider();
            var stored = (HubSpotSettings)new ProviderRepository().GetProviderSettings();
            // The store holds the key in protected form with SecurityHelper's "protected:" prefix,
            // while the provider's Settings give the plain key back.
            Assert.StartsWith("protected:", stored.ApiKey);
            Assert.Equal(StandIn.Key, ((HubSpotSettings)provider.Settings).ApiKey);
            Assert.True(provider.IsReady());
            Assert.Equal("HubSpot", provider.Name);
            Assert.Equal("https://login.hubspot.com/login/", provider.GetDashboardUrl());
            Assert.Equal(string.Empty, provider.GetWebTrackingCode());
        }

        [Fact]
        public void UnconfiguredProviderLinksToItsSettingsPage()
        {
            var provider = new HubSpotProvider();
            Assert.False(provider.IsReady());
            string url = null;
            InRequest(() => url = provider.GetDashboardUrl());
            // Without settings the dashboard link points to the connector's settings page on the
            // current request's host, with port 80 written out.
            Assert.Equal("http://127.0.0.1:80/Settings.aspx", url);
        }

        [Fact]
        public void EmptyOrWrongKeyIsRefusedAndNotStored()
        {
            // Assert.Throws demands the exact type, so an empty key must fail with a plain
            // Exception and a refused key with ApplicationException; a subclass of either would
            // fail the test.
            var error = Assert.Throws<Exception>(() => new HubSpotProvider().SaveSettings(new HubSpotSettings { ApiKey = "" }));
            Assert.Contains("ApiKey is required", error.Message);
            var refused = Assert.Throws<ApplicationException>(() => new HubSpotProvider().SaveSettings(new HubSpotSettings { ApiKey = "wrong" }));
            Assert.Contains("hapikey is Invalid", refused.Message);
            // Neither refused key may reach the store.
            Assert.Null(new ProviderRepository().GetProviderSettings());
        }

        [Fact]
        public void MappedFormSavesTheContactAndTracksIt()
        {
            var provider = ReadyProvider();
            var email = StandIn.Email("form");
            var context = InRequest(() => provider.ProcessXFormData(this, Form("HubSpot/Contact", email, "Fay")));
            // After the form is pushed, the response carries the tracking cookie set to the
            // contact's e-mail, and the contact read back has the form's first name.
            Assert.Equal(email, context.Response.Cookies["_hubspotmai_trk"].Value);
            Assert.Equal("Fay", ProfileOf(email).Columns["firstname"]);
        }

        [Fact]
        public void FormErrorsAndUnmappedForms()
        {
            var provider = ReadyProvider();
            // An e-mail that isn't valid in a mapped form throws ArgumentException.
            Assert.Throws<ArgumentException>(() => provider.ProcessXFormData(this, Form("HubSpot/Contact", "not-an-email", "Fay")));

            // Nothing is pushed for a form not mapped to HubSpot, so no tracking cookie is set.
            var unmapped = InRequest(() => provider.ProcessXFormData(this, Form(null, StandIn.Email("unmapped"), "Gus")));
            Assert.DoesNotContain("_hubspotmai_trk", unmapped.Response.Cookies.AllKeys);
        }

        [Fact]
        public void SaveObjectAndUpsertTrackingCookie()
        {
            var provider = ReadyProvider();
            var email = StandIn.Email("object");
            // For ProfileToSave the returned id is the contact's e-mail.
            Assert.Equal(email, provider.SaveObject(new Dictionary<string, string> { { "email", email } }, "ProfileToSave"));
            var context = InRequest(() => provider.UpsertTrackingCookie(email));
            Assert.Equal(email, context.Response.Cookies["_hubspotmai_trk"].Value);
            Assert.NotNull(ProfileOf(email));

            // A cookie the visitor already sends stays persistent, and a failed save is not an empty id.
            var again = InRequest(() => provider.UpsertTrackingCookie(email), email);
            // A later Expires means a persistent cookie; a session cookie keeps HttpCookie's
            // default Expires of DateTime.MinValue.
            Assert.True(again.Response.Cookies["_hubspotmai_trk"].Expires > DateTime.Now);
            // A dictionary with no email entry is such a failed save.
            Assert.Throws<ApplicationException>(() => provider.SaveObject(new Dictionary<string, string> { { "firstname", "Ann" } }, "ProfileToSave"));
        }

        [Fact]
        public void InitRegistersTheServices()
        {
            var container = new StructureMap.Container();
            new HubSpotProvider().Init(new ServiceConfigurationContext(container));
            // The container passed in is the one Init fills, so resolving from it checks the
            // registrations directly.
            var services = Assert.IsType<HubSpotProviderService>(container.GetInstance<IProviderServices>());
            Assert.IsType<ListService>(services.ListService);
            Assert.IsType<ProfileService>(services.ProfileService);
            Assert.IsType<ProgramService>(services.ProgramService);
            Assert.IsType<ScoringService>(services.ScoringService);
            Assert.IsType<AuthenticationService>(services.AuthenticationService);
        }

        [Fact]
        public void ListsComeFromTheActiveReadyProvider()
        {
            var lists = new ListService();
            WorkingContext.Current.ActiveProvider = new HubSpotProvider();
            // A provider without settings isn't ready, and ListService then gives null, not an
            // empty list.
            Assert.Null(lists.GetContactLists());

            WorkingContext.Current.ActiveProvider = ReadyProvider();
            // A ready provider gives one contact list named Contact and one database whose
            // ParentName joins provider and list as HubSpot.Contact.
            Assert.Equal("Contact", lists.GetContactLists().Single().Name);
            Assert.Equal("HubSpot.Contact", lists.GetDatabases().Single().ParentName);
            var columns = lists.GetListColumns(0).ToList();
            Assert.Contains("vid", columns);
            Assert.Contains("hubspotscore", columns);
            // The columns include vid, which is no property definition, and hubspotscore, while
            // every property whose name starts with hs_, such as hs_lead_status, is filtered out.
            Assert.DoesNotContain(columns, c => c.StartsWith("hs_"));
        }

        [Fact]
        public void ProfileAndScoreComeFromTheTrackedContact()
        {
            var provider = ReadyProvider();
            var email = StandIn.Email("score");
            // The score is saved as the hubspotscore property, which the scoring service later
            // reads back as the total score.
            provider.SaveObject(new Dictionary<string, string> { { "email", email }, { "hubspotscore", "42" } }, "ProfileToSave");

            var profile = ProfileOf(email);
            Assert.Equal(email, profile.Email);
            Assert.True(profile.Id > 0);
            Profile fromSource = null;
            InRequest(() => fromSource = new ProfileService().GetCurrentProfileFromSource(0), email);
            // For the same cookie, GetCurrentProfileFromSource with source id 0 must give the same
            // contact as GetCurrentProfile.
            Assert.Equal(profile.Id, fromSource.Id);
            // No cookie gives no profile.
            Assert.Null(ProfileOf(null));

            var scoring = new ScoringService();
            var model = scoring.GetAllScoringModels().Single();
            // The single scoring model has the fixed name HubSpot score and id 10000, and that id
            // is what GetScoringForProfile is asked for below.
            Assert.Equal(new object[] { "HubSpot score", 10000 }, new object[] { model.Name, model.Id });
            Assert.Equal("Total score", scoring.GetAllScoringTypes().Single().Value);
            var score = scoring.GetScoringForProfile(profile, model.Id).Single().ScoreComponents.Single();
            // The saved 42 comes back as the string "42" under the key Total score.
            Assert.Equal(new[] { "Total score", "42" }, new[] { score.Key, score.Value });
            // A profile whose Columns lack the score gives an empty result, not a component with
            // an empty value.
            Assert.Empty(scoring.GetScoringForProfile(new Profile { Columns = new Dictionary<string, object>() }, model.Id));
        }
    }
}
