/*
 * Reads named string settings from settings.config in the install config folder. The constructor
 * throws FileNotFoundException when the file is absent. Each GetSetting call rereads the file, so
 * changes on disk show up on the next lookup.
 */
using ZenvatroPlugin.Application.API.Abstract.Services;
using System.IO;
using System.Xml;

namespace SyvoVex.Services
{
    public class XmlSettingsConfigurationManager : IConfigurationManager
    {
        private readonly string _xmlConfigLocation;

        public XmlSettingsConfigurationManager()
        {
            _xmlConfigLocation = Path.Combine(RegistryService.InstallConfigFolderPath, "settings.config");
            if (!File.Exists(_xmlConfigLocation))
            {
                throw new FileNotFoundException("Config file not found", _xmlConfigLocation);
            }
        }

        public string GetSetting(string name)
        {
            var configXml = GetConfig();
            XmlNode node = null;
            foreach (XmlNode setting in configXml.SelectNodes("settings/setting"))
            {
                // The key must match exactly, case included. A null name matches an empty key, and
                // the first match wins.
                if (setting.Attributes?["key"]?.Value == (name ?? string.Empty))
                {
                    node = setting;
                    break;
                }
            }

            // Gives an empty string when no setting matches or the match has no value attribute.
            return node?.Attributes["value"]?.Value ?? (string.Empty);
        }

        private XmlDocument GetConfig()
        {
            var configXml = new XmlDocument();
            configXml.LoadXml(File.ReadAllText(_xmlConfigLocation));

            return configXml;
        }
    }
}
