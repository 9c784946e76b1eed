using System.IO;
using Newtonsoft.Json;
using SyvoVex.Models;

namespace SyvoVex.Services.Classes
{
    /// <summary>
    /// The reminder switches kept as JSON in the user's reminder.config.
    /// </summary>
    public static class ReminderConfigFile
    {
        /// <summary>
        /// Reads the file; when it is missing or unreadable, gives <paramref name="defaultConfig"/> or the defaults.
        /// </summary>
        public static ReminderConfigModel LoadConfig(string path, ReminderConfigModel defaultConfig = null)
        {
            try
            {
                if (File.Exists(path))
                    return JsonConvert.DeserializeObject<ReminderConfigModel>(File.ReadAllText(path)) ?? defaultConfig ?? new ReminderConfigModel();
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
            }

            return defaultConfig ?? new ReminderConfigModel();
        }

        public static void SaveConfig(ReminderConfigModel config, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(config ?? new ReminderConfigModel(), Formatting.Indented));
        }
    }
}
