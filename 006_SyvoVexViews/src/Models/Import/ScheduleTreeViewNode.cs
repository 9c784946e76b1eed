/*
 * Holds a named group of door schedule view models for a tree view; only IsExpanded notifies
 * listeners when set, and Schedules is derived from DoorSchedules.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SyvoVex.Views.Models.Import;

public class ScheduleTreeViewNode : INotifyPropertyChanged
{
    private bool _isExpanded;

    public List<SelectScheduleViewModel> Schedules
    {
        get
        {
            // Each read returns a new list, so changes to it leave DoorSchedules untouched.
            var schedules = new List<SelectScheduleViewModel>();
            schedules.AddRange(DoorSchedules);
            return schedules;
        }
    }

    public List<SelectScheduleViewModel> DoorSchedules { get; set; }
    public string Name { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            _isExpanded = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
        }
    }
}
