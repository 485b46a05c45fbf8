/*
 * Reads and writes cookies on the current ASP.NET request and response, and returns null or does
 * nothing when no HTTP context is present.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web;

namespace EPiServer.MarketingAutomationIntegration.HubSpot.Framework
{
    [ExcludeFromCodeCoverage]
    public class Utilities
    {
        public static string GetTrackingCookie(string cookieName)
        {
            if (HttpContext.Current == null || HttpContext.Current.Request == null)
            {
                return null;
            }

            HttpCookie trackingCookie = HttpContext.Current.Request.Cookies[cookieName];

            // A cookie that is present with an empty value is reported as null, the same as a
            // missing one.
            if (trackingCookie == null || string.IsNullOrEmpty(trackingCookie.Value))
            {
                return null;
            }

            return trackingCookie.Value;
        }

        public static void UpsertTrackingCookie(string cookieName, object value)
        {
            if (HttpContext.Current != null
                && HttpContext.Current.Request != null
                && value != null
                && !string.IsNullOrEmpty(value.ToString()))
            {
                // An existing request cookie is updated and sent back with Response.Cookies.Set;
                // otherwise a new cookie is added.
                HttpCookie cookie = HttpContext.Current.Request.Cookies[cookieName];
                if (cookie != null)
                {
                    cookie.Value = value.ToString();
                    cookie.Expires = DateTime.Now.AddYears(1);
                    HttpContext.Current.Response.Cookies.Set(cookie);
                }
                else
                {
                    // New cookies expire one year after the server's local time; a value such as
                    // 42 is stored as the string "42".
                    HttpCookie newCookie = new HttpCookie(cookieName) { Value = value.ToString(), Expires = DateTime.Now.AddYears(1) };
                    HttpContext.Current.Response.Cookies.Add(newCookie);
                }
            }
        }
    }
}
