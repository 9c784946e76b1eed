/*
 * Menu command that opens the schedule editor help in a modal host window owned by the window
 * passed as the parameter. If the parameter is not a Window, the null-conditional calls skip
 * everything and nothing opens. CanExecute always returns true, and CanExecuteChanged is never
 * raised here.
 */
using System;
using System.Windows;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.PlanTools.ScheduleEditor;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.Commands
{
    public class ScheduleEditorHelpCommand : IScheduleEditorMenuCommand
    {
        public string Text => "Help";

        public string WindowTitle => "Help";

        public string IconResourceKey => "helpCommandIconPath";

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            (parameter as Window)?.Dispatcher?.Invoke(() =>
            {
                var window = new CommonHostWindow();

                var scheduleEditorHelp = new ScheduleEditorHelpControl();
                // The help control is bound to the same settings view model type the settings
                // command uses. Its InvisibleMarkFreezed event is handled here too, by opening the
                // mark parameter info dialog owned by the help window.
                var viewModel = new ScheduleEditorSettingsViewModel();

                viewModel.InvisibleMarkFreezed += (_, args) =>
                {
                    var dialog = new MarkParameterInfoWindow
                    {
                        Owner = Window.GetWindow(scheduleEditorHelp),
                        DataContext = args
                    };

                    dialog.ShowDialog();
                };

                window.Title = WindowTitle;
                scheduleEditorHelp.DataContext = viewModel;
                // The close, apply, previous, save and cancel buttons are collapsed. The close
                // command closes whichever window is passed as its parameter, and the height is
                // fixed at a minimum of 640.
                window.DataContext = new CommonHostWindowControlViewModel
                {
                    Window = window,
                    Content = scheduleEditorHelp,
                    CloseGhostButtonVisibility = Visibility.Collapsed,
                    ApplyButtonVisibility = Visibility.Collapsed,
                    PrevButtonVisibility = Visibility.Collapsed,
                    SaveButtonVisibility = Visibility.Collapsed,
                    CancelButtonVisibility = Visibility.Collapsed,
                    CloseCommand = new Command(obj => (obj as Window)?.Close()),
                    WinHeight = 640,
                    MinWinHeight = 640
                };

                // ShowDialog blocks inside the dispatcher call until the help window is closed.
                window.Owner = parameter as Window;
                window.ShowDialog();
            });
        }
    }
}
