using System.ComponentModel;
using Autodesk.Revit.DB;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.SelectSchedule
{
    /// <summary>
    /// A schedule in the schedule tree: checked to be opened in the editor. Schedules can be
    /// checked only while no saved table is selected.
    /// </summary>
    public class ScheduleViewModel : INotifyPropertyChanged
    {
        private bool _isChecked;

        public SelectScheduleViewModel MainViewModel { get; set; }

        public ScheduleTreeViewNode Node { get; set; }

        public ViewSchedule Schedule { get; set; }

        public string Name => Schedule?.Name;

        public bool IsEnabled => MainViewModel == null || MainViewModel.SchedulesEnabled;

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            }
        }

        public void RefreshEnabled()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
