using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using EPiServer.MarketingAutomation.HubSpotService;
using Xunit;

namespace Tests
{
    public class HubSpotServiceTests
    {
        [Fact]
        public void LoginChecksTheKey()
        {
            Assert.Equal("http://127.0.0.1:5087", ConfigurationManager.AppSettings["HubSpotApiUrl"]);
            new HubSpotApi.HubSpotApiStandIn(5087, "k").Start();
            new HubSpotService().Login("k");
            var cols = new HubSpotService("k").GetContactDefinition();
            Assert.Contains(cols, c => c.Key == "vid");
            Assert.Throws<ApplicationException>(() => new HubSpotService().Login("bad"));
        }
    }
}
