/*
 * First step of the Export Schedules window. It holds the given schedules, groups them by category
 * for display, and yields the checked ones. Its button visibilities are fixed: only Next and
 * Cancel show. Refresh announces PreviousButtonEnabled again, because that value follows the check
 * boxes and cannot notify by itself.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace SyvoVex.Views.Models.OtherTools
{
    /// <summary>The first step of Export Schedules: the schedules to export, grouped by category.</summary>
    public class SelectExportSchedulesViewModel : IExportSchedulesStepViewModel
    {
        public SelectExportSchedulesViewModel(IEnumerable<ExportScheduleViewModel> schedules)
        {
            // The list is taken once, so every grouping and filter below works on the same
            // schedule objects.
            Schedules = schedules.ToList();
        }

        public List<ExportScheduleViewModel> Schedules { get; }
        public IEnumerable<IGrouping<string, ExportScheduleViewModel>> SchedulesByCategory => Schedules.GroupBy(s => s.CategoryName);
        public IEnumerable<ExportScheduleViewModel> SelectedSchedules => Schedules.Where(s => s.IsChecked);

        public Visibility PreviousVisibility => Visibility.Collapsed;
        public Visibility SaveVisibility => Visibility.Collapsed;
        public Visibility NextVisibility => Visibility.Visible;
        public Visibility CancelVisibility => Visibility.Visible;
        public Visibility BackVisibility => Visibility.Collapsed;
        /// <summary>
        /// True as soon as at least one schedule is checked.
        /// </summary>
        public bool PreviousButtonEnabled => SelectedSchedules.Any();

        public void Refresh()
        {
            // This is the only notification this step raises, so callers must call Refresh after a
            // check box changes.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PreviousButtonEnabled)));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
