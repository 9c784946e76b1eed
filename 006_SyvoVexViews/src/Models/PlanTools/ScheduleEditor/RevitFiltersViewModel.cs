/*
 * Collects every filter of the given schedules into checkable rows, restores previously saved
 * check states by matching text keys, and exposes commands to close the window or uncheck all
 * rows. Rows are built, restored and labelled once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using SyvoVex.Services.Common;
using SyvoVex.Services;
using SyvoVex.Services;

using Autodesk.Revit.DB;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    public class RevitFiltersViewModel : INotifyPropertyChanged
    {
        #region Protperties

        public ObservableCollection<RevitFilterViewModel> FilterViewModels { get; }

        public ICommand CloseCommand
        {
            get
            {
                // The command parameter is expected to be the window itself, and a non-Window
                // parameter makes the command do nothing because of the as-cast.
                return new Common.Command((o) => { (o as Window)?.Close(); });
            }
        }

        public ICommand ClearAllCommand
        {
            get
            {
                // Each assignment goes through the IsChecked setter, which raises PropertyChanged
                // so bound checkboxes update.
                return new Common.Command((o) => 
                {
                    foreach (RevitFilterViewModel filter in FilterViewModels)
                        filter.IsChecked = false;
                });
            }
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructor

        /// <summary>
        /// The filters dictionary is keyed by the schedule id as an int, and each tuple pairs a
        /// DataAsString key with its saved checked state.
        /// </summary>
        public RevitFiltersViewModel(IEnumerable<ViewSchedule> schedules, Dictionary<int, List<Tuple<string, bool>>> filters = null)
        {
            List<RevitFilterViewModel> revitFilterViewModels = new List<RevitFilterViewModel>();

            foreach (ViewSchedule schedule in schedules)
            {
                foreach (ScheduleFilter filter in schedule.Definition.GetFilters())
                {
                    // Every row starts checked with the "And:" prefix, and these defaults stay
                    // unless a saved entry or the first-row relabel below changes them.
                    revitFilterViewModels.Add(new RevitFilterViewModel()
                    {
                        Schedule = schedule,
                        IsChecked = true,
                        Filter = filter,
                        FilterByPrefix = "And:"
                    });
                }
            }

            if (filters != null)
            {
                foreach (RevitFilterViewModel filterModel in revitFilterViewModels)
                {
                    // A saved state applies only when both the schedule id and the text key match,
                    // and when one schedule holds duplicate keys, First takes the earliest.
                    if (filters.ContainsKey(filterModel.Schedule.Id.GetIntValue()))
                    {
                        List<Tuple<string, bool>> filterInfos = filters[filterModel.Schedule.Id.GetIntValue()];

                        if (filterInfos.Any(f => f.Item1 == filterModel.DataAsString))
                        {
                            filterModel.IsChecked = filterInfos.First(f => f.Item1 == filterModel.DataAsString).Item2;
                        }
                    }
                }
            }

            // Only the first row of all schedules is relabelled, so the list reads "Filter by:",
            // "And:", "And:". An empty list is left as it is.
            RevitFilterViewModel firstRevitFilterViewModel = revitFilterViewModels.FirstOrDefault();
            if (firstRevitFilterViewModel != null)
            {
                firstRevitFilterViewModel.FilterByPrefix = "Filter by:";
            }

            // This collection is built once, and the property has no setter.
            FilterViewModels = new ObservableCollection<RevitFilterViewModel>(revitFilterViewModels);
        }

        #endregion
    }
}
