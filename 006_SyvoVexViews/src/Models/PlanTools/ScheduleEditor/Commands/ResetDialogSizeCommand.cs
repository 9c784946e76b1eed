/*
 * Returns the window that contains the command parameter to its normal size. It then shows the
 * Maximize button again and hides Restore, which is the reverse of what FullScreenViewCommand
 * does.
 */
using System;
using System.Windows;
using System.Windows.Input;


namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.Commands
{
    public class ResetDialogSizeCommand : ICommand
    {
        public string Text => "Reset Dialog Size";

        public string IconResourceKey => "resetDialogSizeCommandIconPath";

        public ScheduleEditorWindowViewModel WindowViewModel { get; }

        public ResetDialogSizeCommand(ScheduleEditorWindowViewModel windowViewModel)
        {
            WindowViewModel = windowViewModel;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // The command is enabled whenever a window view model was supplied.
            return WindowViewModel != null;
        }

        public void Execute(object parameter)
        {
            // Finds the hosting window by walking up from the element passed as the parameter.
            var window = System.Windows.Window.GetWindow(parameter as System.Windows.DependencyObject);

            // Any state other than Normal is reset to Normal, and that includes Minimized. A
            // window that is already normal is left alone.
            if (window.WindowState != System.Windows.WindowState.Normal)
            {
                window.WindowState = System.Windows.WindowState.Normal;
                WindowViewModel.MaximizeButtonVisibility = System.Windows.Visibility.Visible;
                WindowViewModel.RestoreButtonVisibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
