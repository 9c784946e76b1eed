/*
 * Closes the schedule editor so that a different category can be opened, after the user confirms.
 * ShowClosingWarning sets _abortClosing, and Execute reads it right after the dialog call returns.
 * Closing continues only when the YES button cleared the flag, and ContinueAfterClose is set to
 * true before the window closes.
 */
using System;
using System.Windows;

using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.Commands
{
    public class OpenScheduleCommand : IScheduleEditorMenuCommand
    { 
        /// <summary>
        /// Set to true before every warning and cleared only by YES. Any other way of dismissing
        /// the warning leaves it true.
        /// </summary>
        private bool _abortClosing; 

        public string Text => "Open New Category";

        public string WindowTitle => "Open New Category";

        public string IconResourceKey => "openScheduleCommandIconPath"; 

        public ScheduleEditorWindowViewModel WindowViewModel { get; }

        public OpenScheduleCommand(ScheduleEditorWindowViewModel windowViewModel, IViewService viewService)
        {
            WindowViewModel = windowViewModel;
            ViewService = viewService;
        }

        public IViewService ViewService { get; set; }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return WindowViewModel != null;
        }

        public void Execute(object parameter)
        {
            var currentWindow = parameter as Window;
            // The flag is read immediately after this call, so the check depends on the dialog
            // having finished before the call returns.
            ShowClosingWarning(currentWindow); 
            if (_abortClosing) return;

            // Set before Close so the flag is already in place while the window is closing.
            WindowViewModel.ContinueAfterClose = true;
            currentWindow.Close();
        }

        private void ShowClosingWarning(Window parentWindow)
        {
            // Defaults to aborting, so that NO or any other dismissal keeps the editor open.
            _abortClosing = true;
            ZenvatroMessageWindowViewModel vm = new ZenvatroMessageWindowViewModel()
            {
                Header = "Warning",
                Message = $"Do you wish to close the current{Environment.NewLine}process?{Environment.NewLine} Changes not applied can be lost.",
                LeftButtonText = "YES",
                RightButtonText = "NO",
                LeftButtonCommand = new Command(warningWindowArg =>
                {
                    (warningWindowArg as Window)?.Close();
                    // Cleared only after the warning window is closed, and this is the only path
                    // that allows Execute to continue.
                    _abortClosing = false;
                })
            };
            // NO reuses the dialog's own close command and leaves _abortClosing set to true.
            vm.RightButtonCommand = vm.CloseCommand;
            ViewService.ShowDialog(vm, parentWindow);
        }
    }
}
