using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using SyvoVex.Services;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    /// <summary>
    /// Values kept for the multi-edit row: single values per parameter (InputRecords) and named
    /// sessions of values (InputSessions), stored as JSON in the user data folder. The name picks
    /// the file; "" is the editor's common store.
    /// </summary>
    public class MultilineInputModel
    {
        private readonly string _path;

        public List<MultilineInputValue> InputRecords { get; set; } = new List<MultilineInputValue>();

        public List<MultilineInputSession> InputSessions { get; set; } = new List<MultilineInputSession>();

        public MultilineInputModel(string name)
        {
            _path = Path.Combine(RegistryService.UserDataFolderPath ?? Path.GetTempPath(), $"ScheduleEditorMultilineInput{name}.json");
            try
            {
                if (File.Exists(_path))
                    JsonConvert.PopulateObject(File.ReadAllText(_path), this);
            }
            catch (JsonException ex)
            {
                LoggerService.LogException(ex);
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonConvert.SerializeObject(new { InputRecords, InputSessions }, Formatting.Indented));
        }
    }
}
