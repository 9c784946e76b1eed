/*
 * Looks up string settings in a "settings.config" XML file in the directory passed to Init, which
 * must run first. Each GetSetting call re-reads and parses the file, then returns the "value"
 * attribute of the first matching "key" entry under the top-level "settings" element, or null.
 */
using System.IO;
using System.Linq;
using System.Xml;

namespace SyvoVex.Services
{
    public static class ConfigManager
    {
        private static string _assemblyLocation;

        private static XmlDocument GetConfig()
        {
            string configPath = Path.Combine(_assemblyLocation, "settings.config");
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(File.ReadAllText(configPath));
            return xmlDoc;
        }

        public static string GetSetting(string name)
        {
            var nodes = GetConfig().ChildNodes.Cast<XmlNode>().FirstOrDefault(x => x.Name == "settings");

            // Text and comment nodes have null Attributes and are skipped. With duplicate keys,
            // the first entry wins.
            var keyValue = nodes.ChildNodes.Cast<XmlNode>().FirstOrDefault(s =>
                    s.Attributes?.Cast<XmlAttribute>().FirstOrDefault(a => a.Name == "key")?.Value == name);

            // A missing key or a missing value attribute both give null.
            var value = keyValue?.Attributes?.Cast<XmlAttribute>()
                .FirstOrDefault(a => a.Name == "value")?.Value;

            return value;
        }

        public static void Init(string assemblyLocation)
        {
            LoggerService.LogInfo($"{nameof(ConfigManager)} initializing. Executing Assembly Location: {assemblyLocation}");
            _assemblyLocation = assemblyLocation;
        }
    }
}
