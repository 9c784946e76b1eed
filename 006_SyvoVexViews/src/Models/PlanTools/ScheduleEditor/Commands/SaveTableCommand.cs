/*
 * Saves the current grid layout. If a saved table is already loaded, the user confirms an
 * overwrite and the table is updated in place. If no table is loaded, the same save dialog used by
 * Save As opens instead, so that a new table can be named.
 */
using System;
using System.Windows;

using SyvoVex.Services;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.Commands
{
    class SaveTableCommand : IScheduleEditorMenuCommand
    {
        private readonly ScheduleEditorGridViewModel _editorGridModel;

        public string Text => "Save Table";

        public string WindowTitle => "Save Table";

        public string IconResourceKey => "saveLayoutScheduleCommandIconPath";
     
        public event EventHandler CanExecuteChanged;

        public SaveTableCommand(ScheduleEditorGridViewModel editorGridModel)
        {
            _editorGridModel = editorGridModel;
        }

        public bool CanExecute(object parameter)
        {
            return _editorGridModel != null;
        }

        public void Execute(object parameter)
        {
            var mainWindow = parameter as Window;

            // A loaded table decides the path: overwrite it directly, or ask for a new name.
            if (_editorGridModel.CurrentLoadedTable != null)
            {
                // The confirmation runs through the window's dispatcher. If the parameter is not a
                // Window, the whole overwrite path is skipped and nothing is saved.
                mainWindow?.Dispatcher?.Invoke(() =>
                {
                    ZenvatroMessageWindow.ShowDialog(new ZenvatroMessageWindowViewModel()
                    {
                        Header = "Save Table",
                        Message = $"The table '{_editorGridModel.CurrentLoadedTable.Name}' will be updated with current settings.",
                        LeftButtonText = "CANCEL",
                        RightButtonText = "SAVE",
                        LeftButtonCommand = new Command(o =>
                        {
                            (o as Window)?.Close();
                        }),
                        RightButtonCommand = new Command(o =>
                        {
                            // Saving happens only on SAVE. The table is written with the grid's
                            // current settings and then the dialog closes, while CANCEL only
                            // closes the dialog.
                            ScheduleEditorLayoutCommandHelper.SaveTableDirectly(_editorGridModel.CurrentLoadedTable, _editorGridModel);
                            (o as Window)?.Close();
                        })
                    }, mainWindow);
                });
            }
            else
            {
                // With no table loaded, the save dialog opens with this command's window title and
                // "Save Table" as its action text.
                ScheduleEditorLayoutCommandHelper.ShowSaveDialog(WindowTitle, "Save Table", _editorGridModel, mainWindow);
            }
        }
    }
}
