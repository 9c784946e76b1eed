/*
 * Wraps a Revit ViewSchedule for selection, pairing it with a sheet number that defaults to empty
 * and a checked flag that notifies bindings.
 */
using Autodesk.Revit.DB;
using System.ComponentModel;

namespace SyvoVex.Views.Models.AdvRetrieve
{
    public class SelectScheduleViewModel : INotifyPropertyChanged
    {
        private bool _isChecked;

        /// <summary>
        /// Read from Schedule each time, so Schedule must be set first.
        /// </summary>
        public string Name => Schedule.Name;
        public ViewSchedule Schedule { get; set; }
        public string SheetNumber { get; set; } = string.Empty;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Raised on every assignment, including unchanged values.
                _isChecked = value;
                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(IsChecked)));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
