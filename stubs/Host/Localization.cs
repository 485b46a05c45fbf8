/*
 * Stand-in for the host's localization: reads the language files (lang/*.xml beside the loaded
 * assemblies) and answers a key such as /EPiServer/hubspot/providername with the text at that
 * path below a language element; a missing key gives an empty string.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace EPiServer.Framework.Localization
{
    public class LocalizationService
    {
        private static LocalizationService _current;
        private readonly XmlDocument[] _languageFiles;

        private LocalizationService(string folder)
        {
            _languageFiles = Directory.GetFiles(folder, "*.xml").Select(file =>
            {
                var document = new XmlDocument();
                document.Load(file);
                return document;
            }).ToArray();
        }

        public static LocalizationService Current
        {
            get
            {
                var domain = AppDomain.CurrentDomain;
                return _current ?? (_current = new LocalizationService(
                    Path.Combine(domain.BaseDirectory, domain.RelativeSearchPath ?? string.Empty, "lang")));
            }
        }

        public string GetString(string resourceKey)
        {
            return _languageFiles.Select(document => document.SelectSingleNode("/languages/language" + resourceKey))
                .Where(node => node != null).Select(node => node.InnerText).FirstOrDefault() ?? string.Empty;
        }
    }
}
