/*
 * Stores settings in the Revit document through a persistence schema, while reminder settings are
 * also mirrored in a config file under the user configs directory. Get loads from the document and
 * lets that file take over the reminder settings. Save writes both the document and the file.
 */
using SyvoVex.Models;

using Autodesk.Revit.DB;

using System.IO;

namespace SyvoVex.Services.Classes
{
    public static class SettingsManager
    {
        /// <summary>
        /// Makes sure the user configs directory exists before the reminder file is written.
        /// </summary>
        public static void Init()
        {
            if (!Directory.Exists(Constants.UserConfigsDirectory))
                Directory.CreateDirectory(Constants.UserConfigsDirectory);
        }

        /// <summary>
        /// A document with no stored settings yields a new default model.
        /// </summary>
        public static SettingsManagerModel Get(Document document)
        {
            var model = new SettingsManagerModelPersistanceSchema().Load(document)
                        ?? new SettingsManagerModel();

            if (model.ReminderSettings == null)
                model.ReminderSettings = ReminderConfigFile.LoadConfig(Constants.ReminderConfig, null);
            // When the file exists, its reminder settings replace the ones loaded from the
            // document, so the file takes precedence.
            if(File.Exists(Constants.ReminderConfig))
                model.ReminderSettings = ReminderConfigFile.LoadConfig(Constants.ReminderConfig, null);

            return model;
        }

        public static void Save(SettingsManagerModel config, Document document,
                                 Autodesk.Revit.DB.IFailuresPreprocessor pp = null)
        {

            // The directory must exist before the reminder file is written below.
            Init();

            new SettingsManagerModelPersistanceSchema().Save(document, config, pp);

            // keep ReminderConfig file in sync too
            ReminderConfigFile.SaveConfig(config.ReminderSettings, Constants.ReminderConfig);
        }
        /// <summary>
        /// With saveToFile false, only the document is reset and the reminder config file keeps its
        /// current contents.
        /// </summary>
        public static void ResetToDefault(Document document, bool saveToFile,
            Autodesk.Revit.DB.IFailuresPreprocessor pp = null)
        {
            var emptyConfig = new SettingsManagerModel();
            if (saveToFile)
            {
                Save(emptyConfig, document, pp);
            }
            else
            {
                new SettingsManagerModelPersistanceSchema().Save(document, emptyConfig, pp);
            }
        }
    }
}
