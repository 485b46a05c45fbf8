/*
 * Stand-in for the marketing-automation core's helpers: reversible protection of a provider's
 * secrets (the machine key, with the provider's name as purpose), e-mail checking, and the path
 * of the connector's settings page.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Security;

namespace EPiServer.MarketingAutomationIntegration.Helpers
{
    public static class SecurityHelper
    {
        private const string Prefix = "protected:";

        public static string Protect(string purpose, string value)
        {
            return Prefix + Convert.ToBase64String(MachineKey.Protect(Encoding.UTF8.GetBytes(value), purpose));
        }

        public static string Unprotect(string purpose, string value)
        {
            return Encoding.UTF8.GetString(MachineKey.Unprotect(Convert.FromBase64String(value.Substring(Prefix.Length)), purpose));
        }

        public static bool IsEncrypted(string value)
        {
            return value != null && value.StartsWith(Prefix);
        }
    }

    public static class StringHelper
    {
        public static bool IsValidEmail(string email)
        {
            return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }

    public static class ModuleHelper
    {
        public static string GetConnectorSettingsUrlString()
        {
            return "/Settings.aspx";
        }
    }
}
