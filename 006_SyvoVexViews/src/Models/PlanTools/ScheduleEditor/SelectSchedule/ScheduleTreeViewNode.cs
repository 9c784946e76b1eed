/*
 * A schedule-tree group node with a three-state check box. Setting IsNodeChecked pushes the value
 * down to every schedule in the group. UpdateNodeCheck works the other way: it computes the node
 * state from the schedules and raises _checkForUpdate so that the push-down is skipped and the
 * children are not overwritten. Setting the node to true also raises OnSelectedGroup, and
 * selecting the node also highlights it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.SelectSchedule
{
    public class ScheduleTreeViewNode : INotifyPropertyChanged
    {
        private bool? _checked;
        private bool _isExpanded;
        private bool _highlightItem;
        private bool _isSelected;

        public List<ScheduleViewModel> Schedules { get; set; }
        public event EventHandler OnSelectedGroup;

        public string Name { get; set; } 

        public bool? IsNodeChecked
        {
            get => _checked;
            set
            {
                // There is no equality guard, so every assignment notifies, and assigning true
                // raises OnSelectedGroup again.
                _checked = value;
                if(!_checkForUpdate)
                {
                    foreach (var scheduleViewModel in Schedules)
                    {
                        // An indeterminate (null) value pushes false to every schedule.
                        scheduleViewModel.IsChecked = value.GetValueOrDefault();
                    }
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsNodeChecked)));

                // Raised for true no matter where it is set from, including from UpdateNodeCheck.
                if (_checked.GetValueOrDefault())
                {
                    OnSelectedGroup?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// True only while UpdateNodeCheck is running.
        /// </summary>
        private bool _checkForUpdate { get; set; }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
            }
        }

        public bool IsHighlighted
        {
            get => _highlightItem;
            set
            {
                _highlightItem = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsHighlighted)));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // Selecting the node highlights it, and deselecting it removes the highlight,
                // overwriting any highlight set on its own.
                IsHighlighted = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public void UpdateNodeCheck()
        {
            _checkForUpdate = true;
            // All is true for an empty list, so a group with no schedules becomes checked. For
            // example, 3 schedules with 1 checked gives null, and 3 with none checked gives false.
            if (Schedules.All(schedule => schedule.IsChecked))
            {
                IsNodeChecked = true;
            }
            else if (Schedules.Any(schedule => schedule.IsChecked))
            {
                IsNodeChecked = null;
            }
            else
            {
                IsNodeChecked = false;
            }
            // Restored so that later direct assignments push down to the schedules again.
            _checkForUpdate = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
