/*
 * Always opens the save dialog, whether or not a table is currently loaded, so the current layout
 * can be stored under a new name.
 */
using System;
using System.Windows;

using SyvoVex.Services;


namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.Commands
{
    class SaveAsTableCommand : IScheduleEditorMenuCommand
    {
        private readonly ScheduleEditorGridViewModel _editorGridModel;

        public string Text => "Save Table As...";

        public string WindowTitle => "Save Table As...";

        public string IconResourceKey => "saveAsLayoutScheduleCommandIconPath";

        public event EventHandler CanExecuteChanged;

        public SaveAsTableCommand(ScheduleEditorGridViewModel editorGridModel)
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
            // Passes its own title and button text so that the shared dialog reads "Save Table
            // As...". A parameter that is not a Window is passed on as null.
            ScheduleEditorLayoutCommandHelper.ShowSaveDialog(WindowTitle, "Save Table As...", _editorGridModel, mainWindow);
        }
    }
}
