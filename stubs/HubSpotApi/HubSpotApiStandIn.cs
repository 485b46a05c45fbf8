/*
 * Stand-in for the HubSpot contacts web API, which can't be reached here: a small HttpListener
 * server on 127.0.0.1 that keeps contacts in memory and serves only what HubSpotService calls.
 * Usage: mono HubSpotApi.exe PORT APIKEY. Every request without hapikey=APIKEY gets 401.
 */
namespace HubSpotApi
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Web.Script.Serialization;

    public class HubSpotApiStandIn
    {
        // The account's contact property definitions.
        private static readonly string[] PropertyNames =
        {
            "email", "firstname", "lastname", "company", "phone", "hubspotscore",
            "hs_lead_status", "hs_analytics_source"
        };

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _apiKey;
        private readonly List<Contact> _contacts = new List<Contact>();
        private readonly JavaScriptSerializer _json = new JavaScriptSerializer();

        public HubSpotApiStandIn(int port, string apiKey)
        {
            _apiKey = apiKey;
            _listener.Prefixes.Add(String.Format("http://127.0.0.1:{0}/", port));
        }

        public static void Main(string[] args)
        {
            new HubSpotApiStandIn(int.Parse(args[0]), args[1]).Start();
            Console.WriteLine("HubSpot stand-in listening on http://127.0.0.1:{0}/", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    var context = _listener.GetContext();
                    lock (_contacts)
                    {
                        Answer(context);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            int status = 200;
            object body;
            Match match;

            if (request.QueryString["hapikey"] != _apiKey)
            {
                status = 401;
                body = Error("The API key provided is invalid.");
            }
            else if (request.HttpMethod == "GET" && path == "/contacts/v1/properties")
            {
                // Each property definition holds only its name here; HubSpot's properties endpoint
                // gives each one with more fields, such as its label, type and group.
                body = PropertyNames.Select(name => new Dictionary<string, object> { { "name", name } }).ToArray();
            }
            else if (request.HttpMethod == "POST" && (match = Regex.Match(path, "^/contacts/v1/contact/createOrUpdate/email/([^/]+)/?$")).Success)
            {
                body = CreateOrUpdate(Uri.UnescapeDataString(match.Groups[1].Value), new StreamReader(request.InputStream).ReadToEnd());
            }
            else if (request.HttpMethod == "GET" && (match = Regex.Match(path, "^/contacts/v1/contact/(email|vid|utk)/([^/]+)/profile$")).Success)
            {
                var contact = Find(match.Groups[1].Value, Uri.UnescapeDataString(match.Groups[2].Value));
                body = contact == null ? Error("contact does not exist") : Profile(contact);
                status = contact == null ? 404 : 200;
            }
            else
            {
                status = 404;
                body = Error("Not found");
            }

            var bytes = Encoding.UTF8.GetBytes(_json.Serialize(body));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private object CreateOrUpdate(string email, string package)
        {
            var contact = Find("email", email);
            var isNew = contact == null;
            if (isNew)
            {
                contact = new Contact { Vid = _contacts.Count + 1 };
                _contacts.Add(contact);
            }
            contact.Properties["email"] = email;
            var properties = (System.Collections.ArrayList)_json.Deserialize<Dictionary<string, object>>(package)["properties"];
            foreach (Dictionary<string, object> property in properties)
            {
                // Any property name is stored, with no check against PropertyNames; HubSpot
                // refuses a property the account doesn't define.
                contact.Properties[(string)property["property"]] = Convert.ToString(property["value"]);
            }
            return new Dictionary<string, object> { { "vid", contact.Vid }, { "isNew", isNew } };
        }

        private Contact Find(string by, string value)
        {
            if (by == "vid")
            {
                return _contacts.FirstOrDefault(c => c.Vid.ToString() == value);
            }
            var property = by == "utk" ? "hubspotutk" : "email";
            return _contacts.FirstOrDefault(c => c.Properties.ContainsKey(property)
                && String.Equals(c.Properties[property], value, StringComparison.OrdinalIgnoreCase));
        }

        private static object Profile(Contact contact)
        {
            // A profile holds only vid and each property's value; HubSpot's profile response
            // carries more, such as each property's versions.
            return new Dictionary<string, object>
            {
                { "vid", contact.Vid },
                { "properties", contact.Properties.ToDictionary(p => p.Key, p => (object)new Dictionary<string, object> { { "value", p.Value } }) }
            };
        }

        private static object Error(string message)
        {
            return new Dictionary<string, object> { { "status", "error" }, { "message", message } };
        }

        private class Contact
        {
            public long Vid;
            public readonly Dictionary<string, string> Properties = new Dictionary<string, string>();
        }
    }
}
