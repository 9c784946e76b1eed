/*
 * Opens the Revit Filters dialog for a set of schedules, using the filters already stored in the
 * editor's settings. Only Save sets the canceled flag to false. After the dialog returns, the
 * checked filters are applied to the grid. The settings object's filter dictionary is then rebuilt
 * from every filter in the dialog and saved to the document of the current schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Common;
using SyvoVex.Services.ScheduleEditor.ScheduleOperationsStrategies;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.PlanTools.ScheduleEditor;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.Commands
{
    internal class FilterManagmentCommand : IScheduleEditorMenuCommand
    {
        public ScheduleEditorGridViewModel EditorGridModel { get; set; }

        public ViewSchedule Schedule { get; set; }
        public IEnumerable<ViewSchedule> Schedules { get; set; }

        public string Text => "Filters";

        public string WindowTitle => "Revit Filters";

        public string IconResourceKey => "filtersCommandIconPath";

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // All three properties are settable and must be assigned before the command can run.
            return Schedules != null && Schedule != null && EditorGridModel != null;
        }

        public void Execute(object parameter)
        {
            (parameter as Window)?.Dispatcher?.Invoke(() =>
            {
                // This is the grid's own settings object, not a fresh load, so the filter
                // assignment further down also changes what the grid holds.
                ScheduleEditorSettings settingsContainer = EditorGridModel.Settings;
                // Only Save sets this to false, so Cancel or closing the window leaves the filters
                // untouched.
                bool canceled = true;
                CommonHostWindow hostWindow = new CommonHostWindow();
                RevitFiltersControl revitFilterControl = new RevitFiltersControl();
                RevitFiltersViewModel revitFilterVM = new RevitFiltersViewModel(Schedules, settingsContainer.Filters);

                hostWindow.Title = WindowTitle;
                revitFilterControl.DataContext = revitFilterVM;

                hostWindow.DataContext = new Views.PlanTools.ScheduleEditor.CommonHostWindowControlViewModel()
                {
                    Window = hostWindow,
                    Content = revitFilterControl,
                    CloseCommand = revitFilterVM.CloseCommand,
                    CloseButtonVisibility = Visibility.Collapsed,
                    CloseGhostButtonVisibility = Visibility.Collapsed,
                    ApplyButtonVisibility = Visibility.Collapsed,
                    SaveButtonVisibility = Visibility.Visible,
                    CancelButtonVisibility = Visibility.Visible,
                    PrevButtonVisibility = Visibility.Collapsed,
                    SaveCommand = new Command(obj =>
                    {
                        canceled = false;
                        (obj as Window)?.Close();
                    })
                };

                hostWindow.Owner = parameter as Window;
                hostWindow.ShowDialog();

                if (!canceled)
                {
                    // Only the checked filters are passed to the grid.
                    EditorGridModel.RefreshFilters(revitFilterVM.FilterViewModels.Where(f => f.IsChecked).ToList());

                    // Keyed by schedule integer id. Each list holds a (DataAsString, IsChecked)
                    // pair for every filter, checked or not. For example, two filters on schedule
                    // 101 with only the first checked become {101: [(a, true), (b, false)]}.
                    Dictionary<int, List<Tuple<string, bool>>> filters = new Dictionary<int, List<Tuple<string, bool>>>();
                    foreach (var filterViewModel in revitFilterVM.FilterViewModels)
                    {
                        // The list for a schedule is created when its first filter is met.
                        if (!filters.ContainsKey(filterViewModel.Schedule.Id.GetIntValue()))
                        {
                            filters.Add(filterViewModel.Schedule.Id.GetIntValue(), new List<Tuple<string, bool>>());
                        }

                        filters[filterViewModel.Schedule.Id.GetIntValue()]
                            .Add(new Tuple<string, bool>(filterViewModel.DataAsString, filterViewModel.IsChecked));
                    }
                    // Replaces the whole dictionary, so any schedule with no filter entries in the
                    // dialog loses its stored filters.
                    settingsContainer.Filters = filters;

                    // Saved to the current schedule's document, even when filters belong to other
                    // schedules in Schedules.
                    ScheduleEditorPersistanceSchema.Save(Schedule.Document, settingsContainer);
                }

            });
        }
    }
}
