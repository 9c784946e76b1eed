/*
 * Menu command that opens the schedule editor settings dialog and, on Apply, pushes the edited
 * settings into the grid. The caller sets Doc, and optionally EditorGridModel and
 * FailuresPreprocessor, before Execute. The starting settings come from the grid model when
 * present, otherwise from the document. A clone is edited, while the starting values are kept for
 * comparison and for writing back. Closing a modified dialog without applying prompts the user; if
 * they still do not apply, the starting settings are saved to the document. After the modal dialog
 * returns, the grid's parameter visibility is refreshed only when applied values changed one of
 * three flags.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.PlanTools.ScheduleEditor;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.Commands
{
    internal class ScheduleEditorSettingsCommand : IScheduleEditorMenuCommand
    {
        public event EventHandler CanExecuteChanged;

        public ScheduleEditorGridViewModel EditorGridModel { get; set; }
        public Document Doc { get; set; }
        public IFailuresPreprocessor FailuresPreprocessor { get; set; }

        public string Text => "Settings";

        public string WindowTitle => "Settings";

        public string IconResourceKey => "settingsCommandIconPath";

        /// <summary>
        /// Only Doc is required; EditorGridModel may be null, in which case settings are loaded
        /// from the document.
        /// </summary>
        public bool CanExecute(object parameter) => Doc is not null;

        public void Execute(object parameter)
        {
            (parameter as Window)?.Dispatcher?.Invoke(() =>
            {
                // Starts true, and only ApplyCommand clears it. It decides both whether
                // initialSettings are written back on close and whether visibility is refreshed
                // afterwards.
                bool canceled = true;
                var window = new CommonHostWindow();

                var scheduleEditorSettings = new ScheduleEditorSettingsControl();
                var viewModel = new ScheduleEditorSettingsViewModel();
                viewModel.FailuresPreprocessor = FailuresPreprocessor;

                viewModel.InvisibleMarkFreezed += (_, args) =>
                {
                    var dialog = new MarkParameterInfoWindow
                    {
                        Owner = Window.GetWindow(scheduleEditorSettings),
                        DataContext = args
                    };

                    dialog.ShowDialog();
                };

                // initialSettings is the reference state: it is compared against after the dialog
                // and written back if the user leaves without applying.
                var initialSettings = EditorGridModel != null
                    ? EditorGridModel.Settings.Clone()
                    : ScheduleEditorPersistanceSchema.Load(Doc);
                
                // The view model edits a clone, not initialSettings itself.
                viewModel.Settings = initialSettings.Clone();
                viewModel.Document = Doc;

                window.Title = WindowTitle;
                scheduleEditorSettings.DataContext = viewModel;
                // Apply copies the edited values into the grid model's settings and applies them.
                // Without a grid model it only clears canceled and closes the window.
                ICommand ApplyCommand = new Command(obj =>
                {
                    canceled = false;
                    if (EditorGridModel != null)
                    {
                        ScheduleEditorSettings
                            .CopySettingValues(viewModel.Settings, EditorGridModel.Settings);
                        EditorGridModel.ApplySettingChanges();
                    }
                    
                    (obj as Window)?.Close();
                });

                window.DataContext = new CommonHostWindowControlViewModel
                {
                    
                    Window = window,
                    Content = scheduleEditorSettings,
                    CloseGhostButtonVisibility = Visibility.Collapsed,
                    CloseButtonVisibility = Visibility.Collapsed,
                    CancelButtonVisibility = Visibility.Visible,
                    ApplyButtonVisibility = Visibility.Visible,
                    PrevButtonVisibility = Visibility.Collapsed,
                    SaveButtonVisibility = Visibility.Collapsed,
                    ApplyCommand = ApplyCommand,
                    CloseCommand = new Command(obj =>
                    {
                        // Unmodified settings close immediately. Otherwise the user chooses
                        // between CLOSE, which runs the view model's close command, and SAVE,
                        // which runs ApplyCommand.
                        if (viewModel.IsModified)
                        {
                            ViewService.ShowDialog<ZenvatroMessageWindow>(new ZenvatroMessageWindowViewModel
                            {
                                Header = "Discard settings changes",
                                IsRightButtonEnabled = true,
                                RightButtonText = "SAVE",
                                LeftButtonText = "CLOSE",
                                LeftButtonCommand = viewModel.CloseCommand,
                                RightButtonCommand = ApplyCommand,
                                Message = "Are you sure you want to close Schedule settings " +
                                "without saving changes?"
                            }, ResizeMode.NoResize, obj as Window);

                            // The prompt is modal, so canceled reflects whether SAVE was chosen.
                            // If it was not, initialSettings are saved to the document through the
                            // failures preprocessor.
                            if (canceled)
                            {
                                ScheduleEditorPersistanceSchema
                                    .Save(Doc, initialSettings, FailuresPreprocessor);
                            }
                        }
                        
                        (obj as Window)?.Close();
                    })
                };

                window.Owner = parameter as Window;
                window.ShowDialog();

                // Runs after the dialog closes and only when Apply ran with a grid model present.
                if (!canceled && EditorGridModel != null &&
                    NeedRefreshParameterVisibility(initialSettings, EditorGridModel.Settings))
                {
                    EditorGridModel.RefreshParametersVisibility();
                }
            });
        }
        
        /// <summary>
        /// Only ShowTypeParameters, ShowLinkedModelData and FreezeMark count. Changing any other
        /// setting, even when applied, does not trigger RefreshParametersVisibility.
        /// </summary>
        private bool NeedRefreshParameterVisibility(ScheduleEditorSettings initialValues,
            ScheduleEditorSettings newValues)
        {
            return initialValues.ShowTypeParameters != newValues.ShowTypeParameters ||
                   initialValues.ShowLinkedModelData != newValues.ShowLinkedModelData ||
                   initialValues.FreezeMark != newValues.FreezeMark;
        }
    }
}
