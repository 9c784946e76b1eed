/*
 * Drives the schedule-selection step of a wizard. It reads the active document's schedules,
 * skipping templates and key schedules, and groups them by category into checkable tree nodes. It
 * also lists the saved table layouts, newest first. The user either checks schedules or picks one
 * saved table: checking a schedule clears the selected table, and selecting a table unchecks every
 * node. Each change re-evaluates every schedule's enabled state and raises the enabled flags. The
 * class is also the host of the ordered step list, an optional introduction step followed by
 * itself, which NextCommand walks until it closes the window.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Common;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.PlanTools.ScheduleEditor.Commands;
using SyvoVex.Views.Models.PlanTools.ScheduleEditor.SelectSchedule;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    /// <summary>
    /// Implements the step interface itself so that it can sit in its own step list as the final
    /// step.
    /// </summary>
    public class SelectScheduleViewModel : ISelectScheduleStepViewModel, INotifyPropertyChanged
    {
        private readonly UIApplication _uiApp;
        private readonly Document _document;
        /// <summary>
        /// Replace this list only through ScheduleTreeViewNodes, so that the change handlers on
        /// each schedule stay attached.
        /// </summary>
        private List<ScheduleTreeViewNode> _scheduleTreeViewNodes = new List<ScheduleTreeViewNode>();
        private IList<ScheduleTableViewModel> _savedTables = new List<ScheduleTableViewModel>();
        /// <summary>
        /// Ordered wizard steps, built at the end of the constructor; NextCommand moves by position
        /// in this list.
        /// </summary>
        private List<ISelectScheduleStepViewModel> _viewModels;
        private ISelectScheduleStepViewModel _stepViewModel;
        private ScheduleTableViewModel _selectedTable;

        private IFailuresPreprocessor _failuresPreprocessor;

        /// <summary>
        /// The settings command copies the preprocessor when it is created, so a later assignment
        /// has to be forwarded to keep both in sync.
        /// </summary>
        public IFailuresPreprocessor FailuresPreprocessor
        {
            get => _failuresPreprocessor;
            set
            {
                _failuresPreprocessor = value;
                // ScheduleEditorSettingsCommand is typed as ICommand, so the pattern check both
                // casts it and skips forwarding while it is still unassigned.
                if (ScheduleEditorSettingsCommand is ScheduleEditorSettingsCommand settingsCommand)
                {
                    settingsCommand.FailuresPreprocessor = value;
                }
            }
        }
        public IViewService ViewService { get; set; }

        /// <summary>
        /// Needs an active UI document; the document is captured once and used for the collector,
        /// the category lookups and the settings.
        /// </summary>
        public SelectScheduleViewModel(UIApplication uiapp, IViewService viewService)
        {
            LoggerService.LogInfo("SelectSchedule: SelectScheduleViewModel initialization started");
            ViewService = viewService;
            _uiApp = uiapp;
            _document = _uiApp.ActiveUIDocument.Document;

            LoadScheduleTreeViewNodes();
            LoadSavedTables();

            // The command parameter must be the Window, because the cast throws otherwise; the
            // selection is cleared before the window closes.
            CloseCommand = new Command(
                o =>
                {
                    LoggerService.LogInfo("SelectSchedule: CloseCommand execution started");
                    if (WindowConfirmDialogHelper.IsUserApproveCancelation(ViewService, "Cancel Schedule Editor Process", "Would you like to cancel the schedule editor process and close the session?"))
                    {
                        ClearAllCommand.Execute(o);
                        ((Window)o).Close();
                    }
                }
            );

            NextCommand = new Command(
                o =>
                {
                    LoggerService.LogInfo("SelectSchedule: NextCommand execution started");

                    // IndexOf returns -1 for a step that is not in the list, which would jump to
                    // index 0. Trace with the introduction shown: the list is [intro, this], so
                    // index 0 < 1 moves to this step and refreshes it, and index 1 is not < 1, so
                    // the window closes.
                    int currentIndex = _viewModels.IndexOf(_stepViewModel);

                    if (currentIndex < (_viewModels.Count - 1))
                    {
                        StepViewModel = _viewModels[currentIndex + 1];
                        StepViewModel.Refresh();
                    }
                    else
                    {
                        ((Window)o).Close();
                    }
                },
                (o) => GetSelectedSchedules().Any() || _selectedTable != null || StepViewModel is not SelectScheduleViewModel);

            // The preprocessor passed here is whatever the property holds during construction;
            // later values reach the command through the FailuresPreprocessor setter.
            ScheduleEditorSettingsCommand = new ScheduleEditorSettingsCommand() { Doc = _document, FailuresPreprocessor = FailuresPreprocessor };

            _viewModels = new List<ISelectScheduleStepViewModel>();

            // The introduction step is added only when the document's stored settings ask for it,
            // so it always comes before this step.
            if (ScheduleEditorPersistanceSchema.Load(_document).ShowIntroduction)
            {
                _viewModels.Add(new ScheduleEditorIntroductionViewModel() { ScheduleEditorSettingsCommand = ScheduleEditorSettingsCommand });
            }

            _viewModels.Add(this);
            StepViewModel = _viewModels.First();
        }

        public ICommand ScheduleEditorSettingsCommand { get; private set; }

        /// <summary>
        /// Each read builds a new command. The parameter must be a CheckBox with a non-null
        /// IsChecked, and checking it stores ShowIntroduction as false for later sessions.
        /// </summary>
        public ICommand DoNotShowAgainCommand => new Command((o) =>
        {
            var checkbox = o as CheckBox;
            var settings = ScheduleEditorPersistanceSchema.Load(_document);
            settings.ShowIntroduction = !checkbox.IsChecked.Value;
            ScheduleEditorPersistanceSchema.Save(_document, settings, FailuresPreprocessor);
        });

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand CloseCommand { get; }

        public ICommand NextCommand { get; }

        /// <summary>
        /// Raises the enabled flags explicitly because setting SelectedTable to null when it is
        /// already null returns early and notifies nothing.
        /// </summary>
        public ICommand ClearAllCommand => new Command((o) =>
        {
            SelectedTable = null;

            foreach (var node in ScheduleTreeViewNodes)
            {
                node.IsNodeChecked = false;
            }

            RaiseSelectionEnabledChanged();
        });

        public IList<ScheduleTableViewModel> SavedTables
        {
            get => _savedTables;
            set
            {
                _savedTables = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SavedTables)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SavedTablesVisibility)));
            }
        }

        /// <summary>
        /// Collapsed for both a null list and an empty one, so the saved-tables area disappears
        /// once the last table is removed.
        /// </summary>
        public Visibility SavedTablesVisibility => _savedTables != null && _savedTables.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Schedules can be picked only while no saved table is selected.
        /// </summary>
        public bool SchedulesEnabled => _selectedTable == null;

        /// <summary>
        /// Saved tables can be picked only while no schedule is checked; the query is re-evaluated
        /// on each read.
        /// </summary>
        public bool SavedTablesEnabled => !GetSelectedSchedules().Any();

        private void RaiseSelectionEnabledChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SchedulesEnabled)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SavedTablesEnabled)));
        }

        /// <summary>
        /// Does nothing when no schedule is checked; otherwise it unchecks every node so that the
        /// saved tables become selectable again.
        /// </summary>
        public void EnableSavedTables()
        {
            if (!GetSelectedSchedules().Any())
            {
                return;
            }

            foreach (var node in ScheduleTreeViewNodes)
            {
                node.IsNodeChecked = false;
            }

            foreach (ScheduleViewModel scheduleModel in ScheduleTreeViewNodes.SelectMany(node => node.Schedules))
            {
                scheduleModel.RefreshEnabled();
            }

            RaiseSelectionEnabledChanged();
        }

        /// <summary>
        /// The SelectedTable setter does the refreshing and the notifications.
        /// </summary>
        public void EnableSchedules()
        {
            SelectedTable = null;
        }

        internal void OnTableSelected(ScheduleTableViewModel table)
        {
            SelectedTable = table;
        }

        /// <summary>
        /// Deselects first so that the removed table does not stay selected. The persisted layout
        /// is deleted by the layout's Id, which is null when the table has no layout.
        /// </summary>
        internal void RemoveSavedTable(ScheduleTableViewModel table)
        {
            if (table == null)
            {
                return;
            }

            if (SelectedTable == table)
            {
                SelectedTable = null;
            }

            ScheduleEditorLayoutService.Delete(table.Layout?.Id);
            // Builds a new filtered list rather than changing the old one, so the setter raises
            // SavedTables and SavedTablesVisibility.
            SavedTables = SavedTables.Where(savedTable => savedTable != table).ToList();
            RaiseSelectionEnabledChanged();
        }

        /// <summary>
        /// Removes the table only through the REMOVE button; each button expects its window as the
        /// command parameter so that it can close it.
        /// </summary>
        internal void ConfirmAndRemoveSavedTable(ScheduleTableViewModel table, Window owner)
        {
            if (table == null)
            {
                return;
            }

            var confirm = new ZenvatroMessageWindowViewModel()
            {
                Header = "Remove Table",
                Message = $"The table '{table.Name}' will be removed from Saved Tables.",
                LeftButtonText = "CANCEL",
                RightButtonText = "REMOVE",
                LeftButtonCommand = new Command(o =>
                {
                    (o as Window)?.Close();
                }),
                RightButtonCommand = new Command(o =>
                {
                    RemoveSavedTable(table);
                    (o as Window)?.Close();
                })
            };

            ZenvatroMessageWindow.ShowDialog(confirm, owner);
        }

        /// <summary>
        /// Assigning the current value returns early with no notifications. Otherwise the old table
        /// loses its IsSelected flag, and a non-null new table is flagged and unchecks every node.
        /// Every schedule then re-evaluates whether it is enabled.
        /// </summary>
        public ScheduleTableViewModel SelectedTable
        {
            get => _selectedTable;
            set
            {
                if (_selectedTable == value)
                {
                    return;
                }

                if (_selectedTable != null)
                {
                    _selectedTable.IsSelected = false;
                }

                _selectedTable = value;

                if (_selectedTable != null)
                {
                    _selectedTable.IsSelected = true;

                    foreach (var node in ScheduleTreeViewNodes)
                    {
                        node.IsNodeChecked = false;
                    }
                }

                foreach (ScheduleViewModel scheduleModel in ScheduleTreeViewNodes.SelectMany(node => node.Schedules))
                {
                    scheduleModel.RefreshEnabled();
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedTable)));
                RaiseSelectionEnabledChanged();
            }
        }

        /// <summary>
        /// Null whenever no table is selected.
        /// </summary>
        public ScheduleEditorLayout SelectedLayout => _selectedTable?.Layout;

        /// <summary>
        /// Detaches from the old schedules before the swap so that replaced models stop calling
        /// ScheduleViewModelChanged; the new value must not be null, because it is iterated.
        /// </summary>
        public List<ScheduleTreeViewNode> ScheduleTreeViewNodes
        {
            get => this._scheduleTreeViewNodes;
            set
            {
                // remove event handler for each schedule of node
                if (this._scheduleTreeViewNodes != null)
                {
                    foreach (ScheduleTreeViewNode scheduleTreeViewNode in this._scheduleTreeViewNodes)
                    {
                        foreach (ScheduleViewModel scheduleModel in scheduleTreeViewNode.Schedules)
                        {
                            scheduleModel.PropertyChanged -= ScheduleViewModelChanged;
                        }
                    }
                }

                this._scheduleTreeViewNodes = value;

                // add event handler for each schedule of node
                foreach (ScheduleTreeViewNode scheduleTreeViewNode in this._scheduleTreeViewNodes)
                {
                    foreach (ScheduleViewModel scheduleModel in scheduleTreeViewNode.Schedules)
                    {
                        scheduleModel.PropertyChanged += ScheduleViewModelChanged;
                    }
                }
            }
        }
        /// <summary>
        /// No equality check, so assigning the same step still raises a change notification.
        /// </summary>
        public ISelectScheduleStepViewModel StepViewModel
        {
            get { return _stepViewModel; }
            set
            {
                _stepViewModel = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StepViewModel)));
            }
        }

        /// <summary>
        /// With no table selected this yields the checked schedules lazily; otherwise it resolves
        /// the table's layout against the loaded schedules.
        /// </summary>
        public IEnumerable<ViewSchedule> SelectedSchedules
        {
            get
            {
                if (_selectedTable == null)
                {
                    return GetSelectedSchedules().Select(scheduleModel => scheduleModel.Schedule);
                }

                return GetSchedulesForTable(_selectedTable.Layout);
            }
        }

        /// <summary>
        /// Null when nothing is selected or the table resolves to no schedules.
        /// </summary>
        public ViewSchedule SelectedSchedule => SelectedSchedules.FirstOrDefault();

        public Visibility NextVisibility => Visibility.Visible;

        public Visibility CancelVisibility => Visibility.Visible;

        public Visibility DoNotShowAgainVisibility => Visibility.Collapsed;

        /// <summary>
        /// Only DoNotShowAgainVisibility is re-raised, and for this step it is always Collapsed.
        /// </summary>
        public void Refresh()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DoNotShowAgainVisibility)));
        }

        /// <summary>
        /// Schedules whose category cannot be resolved to a named Category are left out of the
        /// tree. Handlers are attached only by the final assignment through the property.
        /// </summary>
        private void LoadScheduleTreeViewNodes()
        {
            LoggerService.LogInfo("SelectSchedule: Loading schedules information");

            var scheduleTreeViewNodes = new List<ScheduleTreeViewNode>();

            foreach (var grouping in GetAllSchedules().GroupBy(sc => sc.Definition.CategoryId))
            {
                string categoryName = Category.GetCategory(_document, grouping.Key)?.Name;

                if (categoryName == null)
                {
                    continue;
                }

                var currentNode = new ScheduleTreeViewNode() { Name = categoryName, IsExpanded = false };
                // Each schedule model holds a link back to this view model and to its node.
                currentNode.Schedules = grouping.Select(schedules => new ScheduleViewModel() { MainViewModel = this, IsChecked = false, Schedule = schedules, Node = currentNode })
                                                .ToList();
                // The node's check state is computed after its Schedules are filled, because it
                // depends on them.
                currentNode.UpdateNodeCheck();

                // This event raised when user select group node
                currentNode.OnSelectedGroup += (sender, e) =>
                {
                    ResetIsCheckedState(scheduleTreeViewNodes, currentNode);
                };

                scheduleTreeViewNodes.Add(currentNode);
            }

            this.ScheduleTreeViewNodes = scheduleTreeViewNodes;
        }

        /// <summary>
        /// Unchecks each other node and its checked schedules. Each cleared schedule raises
        /// IsChecked, which runs ScheduleViewModelChanged.
        /// </summary>
        private void ResetIsCheckedState(List<ScheduleTreeViewNode> scheduleTreeViewNodes, ScheduleTreeViewNode currentNode)
        {
            // When the user selects a group node, reset the check state of all other nodes
            var otherNodes = scheduleTreeViewNodes.Where(w => w.Equals(currentNode) == false);
            foreach (ScheduleTreeViewNode otherNode in otherNodes)
            {
                // reset node check state
                if (otherNode.IsNodeChecked == true)
                {
                    otherNode.IsNodeChecked = false;
                }
                // reset group element check state
                var group = otherNode.Schedules.Where(w => w.IsChecked == true);
                foreach (ScheduleViewModel element in group)
                {
                    element.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// The query is deferred: Count() runs the collector for the log entry, and the caller's
        /// enumeration runs it again.
        /// </summary>
        private IEnumerable<ViewSchedule> GetAllSchedules()
        {
            var schedules = new FilteredElementCollector(_document)
                .OfClass(typeof(ViewSchedule))
                .Cast<ViewSchedule>()
                .Where(s => !s.IsTemplate && !s.Definition.IsKeySchedule);

            LoggerService.LogInfo($"SelectSchedule: Found {schedules.Count()} schedules");

            return schedules;
        }

        /// <summary>
        /// Reacts only to IsChecked. Checking clears the selected table, but unchecking leaves it
        /// as it is. The owning node updates its check state and stays expanded only while at least
        /// one of its schedules is checked.
        /// </summary>
        private void ScheduleViewModelChanged(object sender, PropertyChangedEventArgs args)
        {
            var scheduleViewModel = sender as ScheduleViewModel;

            if (args.PropertyName == nameof(ScheduleViewModel.IsChecked))
            {
                if (scheduleViewModel != null && scheduleViewModel.IsChecked)
                {
                    SelectedTable = null;
                }

                foreach (ScheduleViewModel scheduleModel in ScheduleTreeViewNodes.SelectMany(node => node.Schedules))
                {
                    scheduleModel.RefreshEnabled();
                }

                ScheduleTreeViewNode selectedScheduleNode = ScheduleTreeViewNodes.FirstOrDefault(viewNode => viewNode.Schedules.Contains(scheduleViewModel));

                if (selectedScheduleNode != null)
                {
                    selectedScheduleNode.UpdateNodeCheck();
                    selectedScheduleNode.IsExpanded = selectedScheduleNode.Schedules.Any(schedule => schedule.IsChecked);
                }

                RaiseSelectionEnabledChanged();
            }
        }

        private void LoadSavedTables()
        {
            LoggerService.LogInfo("SelectSchedule: Loading saved tables");
            // Sorted newest first by SavedAt, and each table model is given this view model as its
            // owner.
            var layouts = ScheduleEditorLayoutService.Load();

            SavedTables = layouts
                .OrderByDescending(layout => layout.SavedAt)
                .Select(layout => new ScheduleTableViewModel(this, layout))
                .ToList();

            LoggerService.LogInfo($"SelectSchedule: Found {_savedTables.Count} saved tables");
        }

        /// <summary>
        /// Matches only schedules that are loaded in the tree. Ids are tried first, and a null
        /// schedule Id becomes -1. If the layout has no Ids, or none of them match, every tree
        /// schedule whose category id equals layout.CategoryId is returned. Example: layout Ids
        /// {101, 205} with neither present gives the category fallback.
        /// </summary>
        private IEnumerable<ViewSchedule> GetSchedulesForTable(ScheduleEditorLayout layout)
        {
            if (layout == null)
            {
                return Enumerable.Empty<ViewSchedule>();
            }

            var allSchedules = ScheduleTreeViewNodes
                .SelectMany(node => node.Schedules)
                .Select(model => model.Schedule)
                .ToList();

            if (layout.ScheduleIds != null && layout.ScheduleIds.Count > 0)
            {
                var schedulesByIds = allSchedules
                    .Where(schedule => layout.ScheduleIds.Contains(schedule.Id?.GetIntValue() ?? -1))
                    .ToList();

                if (schedulesByIds.Any())
                {
                    return schedulesByIds;
                }
            }

            var schedulesByCategory = allSchedules
                .Where(schedule => schedule.Definition.CategoryId.GetIntValue() == layout.CategoryId)
                .ToList();

            return schedulesByCategory;
        }

        /// <summary>
        /// Deferred query, so each caller sees the current check states.
        /// </summary>
        private IEnumerable<ScheduleViewModel> GetSelectedSchedules()
        {
            return ScheduleTreeViewNodes
                .SelectMany(sm => sm.Schedules).Where(w => w.IsChecked);
        }
    }
}
