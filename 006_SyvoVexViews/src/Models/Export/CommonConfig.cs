/*
 * What the Send and Retrieve wizards share: the chosen project, schedules, sheets, models and added
 * files, the note for the project, the hardware-set parameter, whether the data goes to the web
 * service, the saved user preferences, and the failures preprocessor every persistence save uses.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Models.Persistance;

namespace SyvoVex.Views.Models.Export
{
    public class CommonConfig
    {
        public ProjectModel Project { get; set; }

        public ObservableCollection<ViewSchedule> Schedules { get; set; } = new ObservableCollection<ViewSchedule>();

        public ObservableCollection<ViewSheetModel> Sheets { get; set; } = new ObservableCollection<ViewSheetModel>();

        public ObservableCollection<FileViewModel> Files { get; set; } = new ObservableCollection<FileViewModel>();

        /// <summary>The models the data is taken from; a name each.</summary>
        public List<LinkedDocumentViewModel> Models { get; set; }

        public IFailuresPreprocessor FailuresPreprocessor { get; set; }

        /// <summary>True when the data goes to the web service, false when it stays in a local folder.</summary>
        public bool OnlineProcess { get; set; } = true;

        public UserPreferencesPersistanceModel CurrentUserPreferences { get; set; }

        /// <summary>The note posted to the project with the data.</summary>
        public string Comment { get; set; }

        public string HardwareSetParameterId { get; set; }

        /// <summary>The added files the user left checked.</summary>
        public IEnumerable<FileViewModel> GetSelectedFiles() => (Files ?? []).Where(file => file.IsChecked);
    }
}
