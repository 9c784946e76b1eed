/*
 * Maximizes the window that contains the element passed as the command parameter. It then swaps
 * the editor's title-bar buttons so that Restore is shown and Maximize is hidden.
 * ResetDialogSizeCommand does the reverse.
 */
using System;
using System.Windows.Input;


namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.Commands
{
    class FullScreenViewCommand : ICommand
    {
        public string Text => "Full Screen View";

        public string IconResourceKey => "fullScreenViewCommandIconPath";
        
        public ScheduleEditorWindowViewModel WindowViewModel { get; }

        public FullScreenViewCommand(ScheduleEditorWindowViewModel windowViewModel)
        {
            WindowViewModel = windowViewModel;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The command is enabled whenever a window view model was supplied, and the parameter is
        /// not checked here.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return WindowViewModel != null;
        }

        public void Execute(object parameter)
        {
            // GetWindow walks up from the element passed as the parameter to the window that hosts
            // it.
            var window = System.Windows.Window.GetWindow(parameter as System.Windows.DependencyObject);

            // An already maximized window is left as it is, and the button visibilities are not
            // touched in that case.
            if (window.WindowState != System.Windows.WindowState.Maximized)
            {
                window.WindowState = System.Windows.WindowState.Maximized;
                WindowViewModel.MaximizeButtonVisibility = System.Windows.Visibility.Collapsed;
                WindowViewModel.RestoreButtonVisibility = System.Windows.Visibility.Visible;
            }
        }
    }
}
