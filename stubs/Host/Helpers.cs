/*
 * Stand-in for the marketing-automation core's helpers: reversible protection of a provider's
 * secrets (AES under a key made for the life of the process, which is as long as the data
 * stand-in keeps settings, and derived per purpose: the provider's name), e-mail checking, and
 * the path of the connector's settings page.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace EPiServer.MarketingAutomationIntegration.Helpers
{
    public static class SecurityHelper
    {
        private const string Prefix = "protected:";

        private static readonly byte[] ProcessKey = NewProcessKey();

        public static string Protect(string purpose, string value)
        {
            using (var aes = Cipher(purpose))
            using (var encryptor = aes.CreateEncryptor())
            {
                var plain = Encoding.UTF8.GetBytes(value);
                var sealedValue = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                var ivAndValue = new byte[aes.IV.Length + sealedValue.Length];
                aes.IV.CopyTo(ivAndValue, 0);
                sealedValue.CopyTo(ivAndValue, aes.IV.Length);
                return Prefix + Convert.ToBase64String(ivAndValue);
            }
        }

        public static string Unprotect(string purpose, string value)
        {
            var ivAndValue = Convert.FromBase64String(value.Substring(Prefix.Length));
            using (var aes = Cipher(purpose))
            {
                var iv = new byte[aes.IV.Length];
                Array.Copy(ivAndValue, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(ivAndValue, iv.Length, ivAndValue.Length - iv.Length));
                }
            }
        }

        private static byte[] NewProcessKey()
        {
            var key = new byte[32];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(key);
            }
            return key;
        }

        private static Aes Cipher(string purpose)
        {
            var aes = Aes.Create();
            using (var derive = new HMACSHA256(ProcessKey))
            {
                aes.Key = derive.ComputeHash(Encoding.UTF8.GetBytes(purpose));
            }
            return aes;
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
