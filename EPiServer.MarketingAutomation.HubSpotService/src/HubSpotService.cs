/*
 * Wraps the CRM's contacts REST API behind IHubSpotService. Every request goes through
 * CallHubSpot, which appends the shared hapikey as a query parameter and returns the response
 * body, or an empty string on failure. Login probes the properties endpoint to check the key, and
 * GetContactDefinition turns that endpoint's JSON into a field list. GetContact builds a profile
 * URL from the first lookup criterion and flattens the JSON reply through an XML document.
 * SaveContact turns the fields into a properties package and posts it to createOrUpdate by e-mail.
 * The key must be set, by a constructor or by Login, before the other calls, which log an error
 * and return early when it is empty.
 */
namespace EPiServer.MarketingAutomation.HubSpotService
{
    using log4net;
    using MarketingAutomation.HubSpotService.Contracts.Helpers;
    using MarketingAutomation.HubSpotService.Contracts.Interfaces;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.Script.Serialization;
    using System.Xml;

    [ExcludeFromCodeCoverage]
    public class HubSpotService : IHubSpotService
    {
        /// <summary>
        /// Sent as the User-Agent header on every request built in CallHubSpot.
        /// </summary>
        private string UserAgent = "EPiServer Hubspot Provider";
        private ILog _log;

        /// <summary>
        /// Base address of the API, from the appSettings key HubSpotApiUrl; the real API when unset.
        /// </summary>
        private static string ApiBaseUrl
        {
            get { return System.Configuration.ConfigurationManager.AppSettings["HubSpotApiUrl"] ?? "https://api.hubapi.com"; }
        }

        public HubSpotService()
        {
        }

        /// <summary>
        /// Calls Login at once, so building the service with a bad key or an unreachable endpoint
        /// throws ApplicationException from the constructor.
        /// </summary>
        public HubSpotService(string hApiKey)
        {
            this.hapikey = hApiKey;
            this.Login(hApiKey);
        }

        /// <summary>
        /// Takes a logger instead of creating one and skips Login, so no network call happens
        /// during construction.
        /// </summary>
        internal HubSpotService(string hapikey, ILog logMock)
        {
            _log = logMock;
            this.hapikey = hapikey;
        }

        /// <summary>
        /// Read by CallHubSpot on each request, so changing it affects all later calls.
        /// </summary>
        public string hapikey { get; set; }

        private ILog Log
        {
            get
            {
                // Creates the log4net logger on first use unless one was injected through the
                // internal constructor.
                return _log ?? (_log = LogManager.GetLogger(typeof(HubSpotService)));
            }
        }

        /// <summary>
        /// Stores the key first, then uses the properties endpoint as a cheap authenticated call to
        /// check it.
        /// </summary>
        public void Login(string hapikey)
        {
            this.hapikey = hapikey;
            string apiUrl = ApiBaseUrl + "/contacts/v1/properties";
            string method = "GET";

            try
            {

                string responseMessage = CallHubSpot(apiUrl, method);

                // CallHubSpot swallows request errors and returns an empty string, so an empty
                // body is the failure signal here; LogErrors then throws ApplicationException.
                if (String.IsNullOrWhiteSpace(responseMessage))
                {
                    LogErrors("Could not connect to HubSpot - hapikey is Invalid.");
                }
            }
            catch (WebException ex)
            {
                var resp = ex.Response as HttpWebResponse;
                if (resp != null && resp.StatusCode == HttpStatusCode.Unauthorized)
                {
                    LogErrors("Could not connect to HubSpot - hapikey is Invalid (Error 401 - Unauthorized)");
                }
                else
                {
                    LogErrors("Could not connect to HubSpot - " + ex.Message);
                }
            }
        }

        public void Logout()
        {
        }

        /// <summary>
        /// Returns an empty list when no key is set.
        /// </summary>
        public List<KeyValuePair<string, string>> GetContactDefinition()
        {
            List<KeyValuePair<string, string>> contactDef = new List<KeyValuePair<string, string>>();

            if (String.IsNullOrEmpty(hapikey))
            {
                Log.ErrorFormat("HubSpot: hapikey cannot be empty.");
                return contactDef;
            }

            string apiUrl = ApiBaseUrl + "/contacts/v1/properties";
            string method = "GET";
            string responseMessage = CallHubSpot(apiUrl, method);

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            serializer.RegisterConverters(new[] { new HubSpotJSONConvertor() });
            dynamic obj = serializer.Deserialize(responseMessage, typeof(object[]));
            try
            {
                // The reply is used as an array of property objects, each with a name; the name
                // serves as both key and display text.
                for (int ix = 0; ix < obj.Length; ix++)
                {
                    //Skip properties with the hs_ prefix
                    if (!obj[ix].name.StartsWith("hs_"))
                    {
                        // Skips names already added, so each key appears once.
                        if (!contactDef.Exists(f => f.Key == obj[ix].name))
                        {
                            contactDef.Add(new KeyValuePair<string, string>(obj[ix].name, obj[ix].name));
                        }
                    }
                }

                // Adds the record id as "vid", shown as "Id", unless the reply already supplied
                // it, so callers can always map to the id.
                if (!contactDef.Exists(f => f.Key == "vid"))
                {
                    contactDef.Add(new KeyValuePair<string, string>("vid", "Id"));
                }
            }
            catch { }

            return contactDef;
        }


        public List<KeyValuePair<string, string>> GetContact(Dictionary<string, object> lookupCriteria)
        {
            List<KeyValuePair<string, string>> contact = new List<KeyValuePair<string, string>>();

            if (String.IsNullOrEmpty(hapikey))
            {
                Log.ErrorFormat("HubSpot: hapikey cannot be empty.");
                return contact;
            }
            string email = string.Empty;
            string key = string.Empty;

            // Only the first criterion is used; its key chooses the lookup path and its value
            // becomes the path segment.
            foreach (KeyValuePair<string, object> field in lookupCriteria)
            {
                email = field.Value.ToString();
                key = field.Key;
                break;
            }


            switch (key)
            {
                case "vid":
                    email = "vid/" + email;
                    break;
                case "utk":
                    email = "utk/" + email;
                    break;
                default:
                    //default to email
                    if (email.IndexOf('@') > 0)
                        email = "email/" + email; 
                    else
                    {
                        email = "utk/" + email; //Assume it to be UTK
                    }
                    break;
            }

            string apiUrl = String.Format("{0}/contacts/v1/contact/{1}/profile", ApiBaseUrl, email);
            string method = "GET";
            string responseMessage = CallHubSpot(apiUrl, method);
            if (String.IsNullOrEmpty(responseMessage))
            {
                return contact;
            }
            // Wrapping the reply in one named property gives Json.NET a single root element, so
            // the XML document has the root EPiServerHubSpot with the reply's fields beneath it.
            var node = JsonConvert.DeserializeXmlNode("{EPiServerHubSpot:" + responseMessage + "}");
            foreach (XmlNode propertiesNode in node.SelectNodes("EPiServerHubSpot/properties"))
            {
                if (propertiesNode.HasChildNodes)
                {
                    long vid = 0;
                    // Reads the record id from the sibling vid element; vid stays 0 if the text
                    // does not parse.
                    long.TryParse(propertiesNode.ParentNode["vid"].InnerText, out vid);
                    
                    contact.Add(new KeyValuePair<string, string>("vid", vid.ToString()));

                    foreach (XmlNode propertyNode in propertiesNode.ChildNodes)
                    {
                        if (propertyNode.HasChildNodes)
                        {
                            // Each property element can hold several children, but only the first
                            // one named "value" is taken as that property's value.
                            foreach (XmlNode valueNode in propertyNode.ChildNodes)
                            {
                                if (valueNode.Name == "value")
                                {
                                    contact.Add(new KeyValuePair<string, string>(propertyNode.Name, valueNode.InnerText));
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return contact;
        }


        public void SaveContact(Dictionary<string, string> fields)
        {
            if (String.IsNullOrEmpty(hapikey))
            {
                Log.ErrorFormat("HubSpot: HApiKey cannot be empty.");
                return;
            }

            if (fields != null)
            {
                string email = string.Empty;

                List<props> p = new List<props>();
                // Null values are dropped from the package, and an email key in any letter case
                // supplies the URL segment, with the last match winning.
                foreach (KeyValuePair<string, string> field in fields)
                {
                    if (field.Value != null)
                    {
                        if (field.Key.ToLower() == "email")
                        {
                            email = field.Value;
                        }
                        p.Add(new props(field.Key, field.Value));
                    }
                }

                string package = PropToJSON(p);

                // If no field is named email, the segment is left empty.
                string apiUrl =
                    String.Format(
                        "{0}/contacts/v1/contact/createOrUpdate/email/{1}/",
                        ApiBaseUrl, email);
                string method = "POST";
                string responseMessage = CallHubSpot(apiUrl, method, package);
                if (String.IsNullOrWhiteSpace(responseMessage))
                {
                    LogErrors("Could not save contact to HubSpot.");
                }
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                serializer.RegisterConverters(new[] { new HubSpotJSONConvertor() });
                dynamic obj = serializer.Deserialize(responseMessage, typeof(object));


                // Reads vid from the parsed reply for the log line only; nothing is returned to
                // the caller.
                string successMsg = String.Format("Contact Successfully Created: vid={0} - {1}", obj.vid, email);
                Log.InfoFormat(successMsg);
            }
            else
            {
                Log.ErrorFormat("Required field(s) are not provided.");
            }
        }

        private string CallHubSpot(string apiurl, string method, string package = null)
        {
            // Adds the key with '&' if the URL already has a query string and with '?' otherwise.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(apiurl + (apiurl.Contains('?') ? "&" : "?") + "hapikey=" + hapikey);
            request.Method = method.ToUpper();
            request.UserAgent = UserAgent;

            // Only POST and PUT write the package as a request body; GET sends none.
            switch (request.Method)
            {
                case "POST":
                case "PUT":
                    using (System.IO.Stream requestStream = request.GetRequestStream())
                    {
                        byte[] bytes = GetBytes(package);
                        requestStream.Write(bytes, 0, bytes.Length);
                    }
                    break;
            }

            // Stays empty unless the status is 200 and the body is read, so callers treat an empty
            // result as failure.
            string result = string.Empty;

            try
            {
                // GetResponse throws for error statuses such as 401, and that exception is caught
                // and logged below instead of reaching the caller.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                HttpStatusCode statusCode = response.StatusCode;

                if (statusCode == HttpStatusCode.OK)
                {
                    try
                    {
                        //Get the Stream object from the response
                        System.IO.StreamReader sr = new System.IO.StreamReader(response.GetResponseStream());
                        result = sr.ReadToEnd();
                        sr.Close();
                    }
                    catch (Exception ex)
                    {
                        Log.ErrorFormat(
                            String.Format("Error Reading response content: {0}", ex.Message));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat(ex.Message);
            }

            return result;
        }

        private static byte[] GetBytes(string str)
        {
            // Encodes the JSON body as UTF-8, as the API expects.
            return System.Text.Encoding.UTF8.GetBytes(str);
        }

        private static string PropToJSON(List<props> ps)
        {

            string packageStr = "";
            packageStr += "{ \"properties\" : [";
            foreach (props p in ps)
            {
                packageStr += "{" + "\"" + "property" + "\"" + ":" + JsonConvert.ToString(p.property) + "," + "\"" + "value" + "\"" + ":" + JsonConvert.ToString(p.value) + "},";
            }

            // Removes the comma after the last entry; an empty list gives { "properties" : [] }.
            packageStr = packageStr.TrimEnd(',') + "] } ";

            return packageStr;
        }

        private IEnumerable<string> GetBetweenStrings(string source, string start, string end)
        {
            // Both delimiters are escaped and the group is lazy, so "[a][b]" with "[" and "]"
            // yields "a" and then "b" instead of one span.
            Regex regex = new Regex(Regex.Escape(start) + "(.*?)" + Regex.Escape(end));

            MatchCollection matches = regex.Matches(source);
            foreach (Match match in matches)
            {
                yield return match.Groups[1].Value;
            }
        }

        /// <summary>
        /// Logs the message and then throws it as ApplicationException, so control never returns to
        /// the caller's next line.
        /// </summary>
        private void LogErrors(string errorMessage)
        {
            Log.ErrorFormat(errorMessage);

            throw new ApplicationException(errorMessage);
        }
    }
}
