using System.Collections.ObjectModel;
using Autodesk.Revit.DB;
using SyvoVex.Models;

namespace SyvoVex.Views.Models.Export
{
    /// <summary>
    /// Settings shared by the Send and Retrieve wizards: the chosen Braledor project, the chosen schedules and
    /// the failures preprocessor for the transactions that save the choices.
    /// </summary>
    public class CommonConfig
    {
        public ProjectModel Project { get; set; }

        public ObservableCollection<ViewSchedule> Schedules { get; set; } = new ObservableCollection<ViewSchedule>();

        public IFailuresPreprocessor FailuresPreprocessor { get; set; }
    }
}
