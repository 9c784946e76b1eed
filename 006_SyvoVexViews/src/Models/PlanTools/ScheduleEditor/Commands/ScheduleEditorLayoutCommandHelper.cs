/*
 * Turns the schedule editor's current grid state into a saved layout and drives the two-dialog
 * flow for naming it. ShowSaveDialog opens a name-entry window whose Next command stays disabled
 * until the name is valid. Next opens a confirmation message, and its SAVE button builds a new
 * layout named from the trimmed name. It then calls SaveTableDirectly, which collects visible,
 * frozen and filtered column ids, stamps category and source schedules, persists the layout and
 * marks it as the grid's loaded table.
 */
using System;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Common;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.PlanTools.ScheduleEditor;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.Commands
{
    internal static class ScheduleEditorLayoutCommandHelper
    {
        public static void SaveTableDirectly(
            ScheduleEditorLayout table,
            ScheduleEditorGridViewModel editorGridModel)
        {
            // Only columns the grid reports as visible are considered.
            var columns = editorGridModel.GetVisibleColumns();
            var settings = new ScheduleEditorScheduleSettingInfo();

            foreach (var column in columns)
            {
                // Picks the first available id: the schedule field id, then the schedulable
                // field's parameter id, then the Revit parameter's id. For example, a column
                // without FieldId whose SchedulableField parameter yields 42 is stored as 42.
                int fieldId = column.FieldId?.IntegerValue
                              ?? column.SchedulableField?.ParameterId?.GetIntValue()
                              ?? column.RvtParameter?.Id?.GetIntValue()
                              ?? -1;

                // Columns with none of these ids are skipped entirely and appear in none of the
                // three lists.
                if (fieldId == -1)
                    continue;

                // Stored with every entry; it is false only when the column's display state is
                // NonScheduled.
                bool isScheduled = column.RvtDisplayState != RvtParameterDisplayState.NonScheduled;

                // One column can land in several lists, for example both checked and frozen.
                if (column.IsVisible)
                    settings.CheckedFieldIds.Add(new ScheduleEditorSettingFieldInfo
                    {
                        FieldId = fieldId,
                        IsScheduled = isScheduled
                    });

                if (column.IsFrozen)
                    settings.FrozenFieldIds.Add(new ScheduleEditorSettingFieldInfo
                    {
                        FieldId = fieldId,
                        IsScheduled = isScheduled
                    });

                // Filters with a null, empty or whitespace-only expression are not saved.
                if (column.Filter is not null && !string.IsNullOrWhiteSpace(column.Filter.FilterExpression))
                    settings.FilterSettings.Add(new ScheduleEditorFilterInfo
                    {
                        FieldId = fieldId,
                        IsScheduled = isScheduled,
                        FilterExpression = column.Filter.FilterExpression
                    });
            }

            // SavedAt uses local time.
            table.SavedAt = DateTime.Now;
            table.CategoryId = editorGridModel.MainScheduleCategoryId;
            table.CategoryName = editorGridModel.MainScheduleName;
            table.ScheduleIds = editorGridModel.SourceScheduleIds.ToList();
            table.ColumnSettings = settings;

            // Persisting happens before the grid model points at the table, so CurrentLoadedTable
            // is set only after Save returns.
            ScheduleEditorLayoutService.Save(table);
            editorGridModel.CurrentLoadedTable = table;
        }

        public static void ShowSaveDialog(
            string windowTitle,
            string messageHeader,
            ScheduleEditorGridViewModel editorGridModel,
            Window mainWindow)
        {
            // Everything runs on the main window's dispatcher. When mainWindow is null, no dialog
            // is shown.
            mainWindow?.Dispatcher?.Invoke(() =>
            {
                var window = new ScheduleEditorSaveTableWindow();
                var control = new ScheduleEditorSaveTableControl();
                var model = new ScheduleEditorSaveTableViewModel();

                control.DataContext = model;

                window.Title = windowTitle;
                window.DataContext = new ScheduleEditorSaveTableWindowControlViewModel
                {
                    Window = window,
                    Content = control,
                    CancelCommand = new Command(o => (o as Window)?.Close()),
                    CloseCommand = new Command(o => (o as Window)?.Close()),
                    NextCommand = new Command(
                        o => ShowConfirmationDialog(window, model, messageHeader, editorGridModel),
                        _ => model.IsNameValid)
                };

                window.Owner = mainWindow;
                window.ShowDialog();
            });
        }

        /// <summary>
        /// SAVE checks IsNameValid again; on an invalid name it returns and leaves both windows
        /// open.
        /// </summary>
        private static void ShowConfirmationDialog(
            Window parentWindow,
            ScheduleEditorSaveTableViewModel model,
            string header,
            ScheduleEditorGridViewModel editorGridModel)
        {
            ZenvatroMessageWindow.ShowDialog(
                new ZenvatroMessageWindowViewModel
                {
                    Header = header,
                    Message = "The table will be saved for further\nwork in Braledor plugin.",
                    LeftButtonText = "CANCEL",
                    RightButtonText = "SAVE",
                    
                    LeftButtonCommand = new Command(o => (o as Window)?.Close()),
                    RightButtonCommand = new Command(o =>
                    {
                        if (!model.IsNameValid)
                            return;

                        // The name is trimmed, so "  Doors " is saved as "Doors".
                        var newTable = new ScheduleEditorLayout { Name = model.TableName.Trim() };

                        SaveTableDirectly(newTable, editorGridModel);

                        (o as Window)?.Close();
                        // After saving, the confirmation window passed as the command parameter
                        // closes first, then the name-entry window.
                        parentWindow?.Close();
                    })
                },
                parentWindow);
        }
    }
}
