/*
 * Wraps one Revit schedule with a check state for a selection list, raising PropertyChanged when
 * the check changes so the bound list follows it.
 */
using System.ComponentModel;
using Autodesk.Revit.DB;

namespace SyvoVex.Views.Models.Import
{
    /// <summary>
    /// A door schedule that can be chosen in the schedules step.
    /// </summary>
    public class SelectScheduleViewModel : INotifyPropertyChanged
    {
        private bool _isChecked;

        public SelectScheduleViewModel(ViewSchedule schedule)
        {
            Schedule = schedule;
        }

        public ViewSchedule Schedule { get; }
        /// <summary>
        /// Read from the schedule on each access and raises no notification of its own.
        /// </summary>
        public string Name => Schedule.Name;

        public bool IsChecked
        {
            get => _isChecked;
            set { _isChecked = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked))); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
