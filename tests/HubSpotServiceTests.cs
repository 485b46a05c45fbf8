/*
 * Runs xUnit tests of HubSpotService against a local HubSpotApiStandIn server. The server is
 * started once by the StandIn fixture and shared by the HubSpot collection, so the server and its
 * stored contacts carry over between tests. Tests keep their data apart by giving each contact an
 * email with a random suffix. They cover the login key check, the contact column list, saving and
 * finding contacts, and the early return when the key is empty.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using EPiServer.MarketingAutomation.HubSpotService;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the HubSpot stand-in once, on the address App.config points the client at.
    /// </summary>
    public class StandIn
    {
        /// <summary>
        /// The key the server accepts; tests pass it to HubSpotService, and any other key is
        /// expected to be refused.
        /// </summary>
        public const string Key = "k";

        public StandIn()
        {
            // Under Mono, web configuration (read for cookies inside a request) needs the site's
            // paths, and the first HttpContext made outside a hosted site swaps in a web
            // configuration system that finds no web.config; the App.config one is put back after it.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            // The field is private and static, so it is reached by reflection and read with a null
            // instance.
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            var appConfigSystem = configSystem.GetValue(null);
            // The context is created only for its effect on configuration and is then discarded.
            new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            configSystem.SetValue(null, appConfigSystem);
            // If the restore had failed, the App.config settings would be gone and this check
            // would fail before the server starts.
            Assert.Equal("http://127.0.0.1:5087", ConfigurationManager.AppSettings["HubSpotApiUrl"]);
            // The server starts only after the check, so it listens on the port that HubSpotApiUrl
            // names.
            new HubSpotApi.HubSpotApiStandIn(5087, Key).Start();
        }

        public static string Email(string name)
        {
            return name + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
        }
    }

    /// <summary>
    /// xUnit builds StandIn once for every test in this collection and runs those tests one at a
    /// time.
    /// </summary>
    [CollectionDefinition("HubSpot")]
    public class HubSpotCollection : ICollectionFixture<StandIn>
    {
    }

    [Collection("HubSpot")]
    public class HubSpotServiceTests
    {
        [Fact]
        public void LoginChecksTheKey()
        {
            new HubSpotService().Login(StandIn.Key);
            // Any key other than the server's must make Login throw.
            Assert.Throws<ApplicationException>(() => new HubSpotService().Login("bad"));
        }

        [Fact]
        public void ContactDefinitionSkipsHsNamesAndAddsVid()
        {
            var cols = new HubSpotService(StandIn.Key).GetContactDefinition();
            Assert.Contains(cols, c => c.Key == "email");
            Assert.Contains(cols, c => c.Key == "vid");
            Assert.DoesNotContain(cols, c => c.Key.StartsWith("hs_"));
        }

        [Fact]
        public void SavedContactsAreFoundByEmailAndByVid()
        {
            var service = new HubSpotService(StandIn.Key);
            var ann = StandIn.Email("ann");
            var bob = StandIn.Email("bob");
            service.SaveContact(new Dictionary<string, string> { { "email", ann }, { "firstname", "Ann" } });
            service.SaveContact(new Dictionary<string, string> { { "email", bob }, { "firstname", "Bob" } });

            var byEmail = service.GetContact(new Dictionary<string, object> { { "email", bob } });
            Assert.Contains(new KeyValuePair<string, string>("firstname", "Bob"), byEmail);
            // The vid is kept to show that the two saved contacts got different ids.
            var vid = byEmail.First(kv => kv.Key == "vid").Value;

            var annVid = service.GetContact(new Dictionary<string, object> { { "email", ann } }).First(kv => kv.Key == "vid").Value;
            // A lookup by vid alone must return the fields that were saved under the email.
            var byVid = service.GetContact(new Dictionary<string, object> { { "vid", annVid } });
            Assert.Contains(new KeyValuePair<string, string>("email", ann), byVid);
            Assert.Contains(new KeyValuePair<string, string>("firstname", "Ann"), byVid);
            Assert.NotEqual(vid, annVid);

            // An unknown contact is no contact, and a save that gets no reply throws.
            Assert.Empty(service.GetContact(new Dictionary<string, object> { { "email", StandIn.Email("none") } }));
            Assert.Throws<ApplicationException>(() => service.SaveContact(new Dictionary<string, string> { { "firstname", "Nobody" } }));
        }

        [Fact]
        public void EmptyKeyReturnsEarly()
        {
            var service = new HubSpotService { hapikey = "" };
            Assert.Empty(service.GetContactDefinition());
            Assert.Empty(service.GetContact(new Dictionary<string, object> { { "email", "a@b.c" } }));
            // This call passes as long as it does not throw.
            service.SaveContact(new Dictionary<string, string> { { "email", "a@b.c" } });
        }
    }
}
