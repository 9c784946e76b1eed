/*
 * Groups schedule view models under a named tree node. IsExpanded raises a change notification so
 * a bound tree view can track expansion.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SyvoVex.Views.Models.AdvRetrieve
{
    public class ScheduleTreeViewNode : INotifyPropertyChanged
    {
        private bool _isExpanded;
        public List<SelectScheduleViewModel> Schedules
        {
            // Each read builds a new list holding the door schedules, so adding to the result
            // leaves DoorSchedules unchanged. AddRange throws if DoorSchedules is null.
            get
            {
                var result = new List<SelectScheduleViewModel>();
                result.AddRange(DoorSchedules);
                return result;
            }
        }
        public List<SelectScheduleViewModel> DoorSchedules { get; set; }
        public string Name { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                // Notifies on every assignment, even when the value is unchanged.
                _isExpanded = value;
                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(IsExpanded)));
            }
        }
    }
}
