/*
 * Opens a modal Parameters dialog for the schedule's columns and then, if Apply was pressed,
 * stores the result. The document's saved settings are loaded before the dialog is shown. On
 * Apply, the visible and frozen choices the user changed are written onto their items and the
 * dialog closes. After the dialog returns, the frozen and checked field lists for this schedule
 * are rebuilt from the dialog's nodes, saved back to the document, and the grid refreshes which
 * parameters are visible.
 */
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Common;
using SyvoVex.Services.ScheduleEditor.ScheduleOperationsStrategies;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Common;
using 
    SyvoVex.Views.PlanTools.ScheduleEditor;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.Commands {
    internal class ParameterDisplayManagerCommand : IScheduleEditorMenuCommand {
        public ScheduleEditorGridViewModel EditorGridModel { get; set; }

        public ViewSchedule Schedule { get; set; }

        public string Text => "Parameters";

        public string WindowTitle => "Parameters";

        public string IconResourceKey => "parametersCommandIconPath";

        public event System.EventHandler CanExecuteChanged;

        /// <summary>
        /// Both properties are settable and must be assigned before the command can run.
        /// </summary>
        public bool CanExecute(object parameter) {
            return EditorGridModel != null && Schedule != null;
        }

        public void Execute(object parameter) {
            (parameter as Window)?.Dispatcher?.Invoke(() => {
                // Only Apply sets this to false, so Cancel or any other way of closing skips the
                // save.
                bool canceled = true;
                CommonHostWindow hostWindow = new CommonHostWindow();
                ParameterDisplayManagerControl control = new ParameterDisplayManagerControl();
                var model = new ParameterDisplayManagerViewModel(Schedule, EditorGridModel.Columns);
                // Loaded from the document before the dialog opens, then changed and saved back
                // after it closes.
                ScheduleEditorSettings settingsContainer = ScheduleEditorPersistanceSchema.Load(Schedule.Document);
                // The nodes are built before the model is bound, so the dialog opens already
                // filled.
                model.RefreshNodes();
                hostWindow.Title = WindowTitle;
                control.DataContext = model;

                hostWindow.DataContext = new Views.PlanTools.ScheduleEditor.CommonHostWindowControlViewModel() {
                    Window = hostWindow,
                    Content = control,
                    CloseCommand = model.CloseCommand,
                    CloseButtonVisibility = Visibility.Collapsed,
                    CloseGhostButtonVisibility = Visibility.Collapsed,
                    ApplyButtonVisibility = Visibility.Visible,
                    CancelButtonVisibility = Visibility.Visible,
                    PrevButtonVisibility = Visibility.Collapsed,
                    SaveButtonVisibility = Visibility.Collapsed,
                    ApplyCommand = new Command(obj => {
                        canceled = false;

                        // ChangesMadeByUser maps each changed item to a pair of values: Item1 for
                        // visible and Item2 for frozen. Only those items are updated.
                        foreach (var item in model.ChangesMadeByUser.Keys) {
                            item.IsVisible = model.ChangesMadeByUser[item].Item1;
                            item.IsFrozen = model.ChangesMadeByUser[item].Item2;
                        }
                        (obj as Window)?.Close();
                    })
                };

                // The editor window owns the dialog, and ShowDialog blocks here until the dialog
                // closes.
                hostWindow.Owner = parameter as Window;
                hostWindow.ShowDialog();

                if (!canceled) {
                    // Looked up by the schedule's integer id, so the loaded settings must already
                    // hold an entry for this schedule.
                    ScheduleEditorScheduleSettingInfo scheduleInfo =
                        settingsContainer.ScheduleSettingInfos[Schedule.Id.GetIntValue()];

                    // Replaces the whole frozen list. FieldId takes the Revit field id first, then
                    // the column's parameter id, and -1 when neither exists. For example, a field
                    // with no RvtField whose column parameter id is 42 is stored as 42.
                    // IsScheduled is false only when the column is NonScheduled.
                    scheduleInfo.FrozenFieldIds = model.Nodes
                        .SelectMany(node => node.Fields)
                        .Where(field => field.IsFrozen)
                        .Distinct()
                        .Select(_ => new ScheduleEditorSettingFieldInfo() {
                            FieldId = _.RvtField?.FieldId?.IntegerValue ??
                                      _.Column?.SchedulableField?.ParameterId?.GetIntValue() ?? -1,
                            IsScheduled = _.Column.RvtDisplayState != RvtParameterDisplayState.NonScheduled
                        })
                        .ToList();

                    // Built the same way as the frozen list, but from checked fields, and it also
                    // replaces the previous list completely.
                    scheduleInfo.CheckedFieldIds = model.Nodes
                        .SelectMany(node => node.Fields)
                        .Where(field => field.IsChecked)
                        .Distinct()
                        .Select(_ => new ScheduleEditorSettingFieldInfo() {
                            FieldId = _.RvtField?.FieldId?.IntegerValue ??
                                      _.Column?.SchedulableField?.ParameterId?.GetIntValue() ?? -1,
                            IsScheduled = _.Column.RvtDisplayState != RvtParameterDisplayState.NonScheduled
                        })
                        .ToList();

                    // Written to the schedule's document before the grid refreshes its parameter
                    // visibility.
                    ScheduleEditorPersistanceSchema.Save(Schedule.Document, settingsContainer);
                    EditorGridModel.RefreshParametersVisibility();
                }

            });
        }
    }
}
