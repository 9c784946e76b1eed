/*
 * The schedule editor window: the grid of the chosen schedules, the menu commands, the assistance
 * tour and the title-bar state. Report asks the command to write the changes report; the command
 * sets OpenScheduleCommand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services.Classes.ScheduleEditor;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.PlanTools.ScheduleEditor.AssistanceForDiscovery;
using SyvoVex.Views.Models.PlanTools.ScheduleEditor.Commands;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    public class ScheduleEditorWindowViewModel : IScheduleEditorWindowViewModel
    {
        private Visibility _maximizeButtonVisibility = Visibility.Visible;
        private Visibility _restoreButtonVisibility = Visibility.Collapsed;
        private Visibility _assistanceForDiscoveryVisibility = Visibility.Visible;
        private ICommand _openScheduleCommand;

        /// <summary>
        /// The grid view model is built first because the menu commands, Title and
        /// ColumnsMadeVisibleCount all read EditorGridModel. mainWrapper must not be null, since
        /// its OriginalSchedule feeds several commands.
        /// </summary>
        public ScheduleEditorWindowViewModel(ViewScheduleWrapper mainWrapper, List<ViewScheduleWrapper> wrappers,
            IFailuresPreprocessor failuresPreprocessor, IViewService viewService)
        {
            ViewService = viewService;
            EditorGridModel = new ScheduleEditorGridViewModel(mainWrapper, wrappers, failuresPreprocessor);
            AssistancePopupViewModel = new PopupControlViewModel();

            // The filter command gets each distinct original schedule behind the wrappers. When
            // wrappers is null, only the main schedule is used; two wrappers over the same
            // schedule object give one entry.
            var schedules = (wrappers ?? new List<ViewScheduleWrapper> { mainWrapper }).Select(w => w.OriginalSchedule).Distinct().ToList();
            // The commands are held in this order. Every command except open and help works on the
            // same EditorGridModel instance.
            MenuCommands = new List<IScheduleEditorMenuCommand>
            {
                new OpenScheduleCommand(this, viewService),
                new FilterManagmentCommand { EditorGridModel = EditorGridModel, Schedule = mainWrapper.OriginalSchedule, Schedules = schedules },
                new ParameterDisplayManagerCommand { EditorGridModel = EditorGridModel, Schedule = mainWrapper.OriginalSchedule },
                new SaveTableCommand(EditorGridModel),
                new SaveAsTableCommand(EditorGridModel),
                new ScheduleEditorSettingsCommand { EditorGridModel = EditorGridModel, Doc = mainWrapper.OriginalSchedule.Document, FailuresPreprocessor = failuresPreprocessor },
                new ScheduleEditorHelpCommand()
            };
            FullScreenViewCommand = new FullScreenViewCommand(this);
            ResetDialogSizeCommand = new ResetDialogSizeCommand(this);
            // Report only raises the event, so writing the report is left to its subscriber, and
            // nothing happens when there is none.
            ReportCommand = new Command(o => Report?.Invoke(this, EventArgs.Empty));
            // Closes only when the command parameter is a Window.
            CloseCommand = new Command(o => (o as Window)?.Close());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler Report;

        public IViewService ViewService { get; }

        public ScheduleEditorGridViewModel EditorGridModel { get; }

        /// <summary>
        /// The explicit implementation hands out the same grid object through the interface type,
        /// while the public property keeps the concrete type.
        /// </summary>
        IScheduleEditorGridViewModel IScheduleEditorWindowViewModel.EditorGridModel => EditorGridModel;

        public PopupControlViewModel AssistancePopupViewModel { get; }

        public IList<IScheduleEditorMenuCommand> MenuCommands { get; }

        /// <summary>
        /// Title raises no change event, so a later change to MainScheduleName is not re-announced
        /// to bindings.
        /// </summary>
        public string Title => $"Schedule Editor - {EditorGridModel.MainScheduleName}";

        public ICommand FullScreenViewCommand { get; }

        public ICommand ResetDialogSizeCommand { get; }

        public ICommand ReportCommand { get; }

        public ICommand CloseCommand { get; }

        /// <summary>Closes the editor and opens the schedule selection again (set by the command).</summary>
        public ICommand OpenScheduleCommand
        {
            get => _openScheduleCommand;
            set
            {
                _openScheduleCommand = value;
                // Announced because the command is assigned after construction, and bindings made
                // earlier must pick it up.
                OnPropertyChanged(nameof(OpenScheduleCommand));
            }
        }

        /// <summary>Set when the editor closes so that another category can be opened.</summary>
        public bool ContinueAfterClose { get; set; }

        /// <summary>
        /// Passed straight through from the grid model, with no change notification of its own.
        /// </summary>
        public int ColumnsMadeVisibleCount => EditorGridModel.ColumnsMadeVisibleCount;

        /// <summary>The window element the assistance popup points at.</summary>
        public UIElement TargetElement { get; set; }

        public Visibility AssistanceForDiscoveryVisibility
        {
            get => _assistanceForDiscoveryVisibility;
            set
            {
                _assistanceForDiscoveryVisibility = value;
                OnPropertyChanged(nameof(AssistanceForDiscoveryVisibility));
            }
        }

        /// <summary>
        /// Maximize starts Visible and restore starts Collapsed. The setters do not keep the two
        /// opposite, so callers must set both.
        /// </summary>
        public Visibility MaximizeButtonVisibility
        {
            get => _maximizeButtonVisibility;
            set
            {
                _maximizeButtonVisibility = value;
                OnPropertyChanged(nameof(MaximizeButtonVisibility));
            }
        }

        public Visibility RestoreButtonVisibility
        {
            get => _restoreButtonVisibility;
            set
            {
                _restoreButtonVisibility = value;
                OnPropertyChanged(nameof(RestoreButtonVisibility));
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
