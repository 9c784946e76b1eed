/*
 * Both overloads show the same YES/NO model modally and then read a local flag that only the YES
 * command sets; because the dialog blocks until closed, the flag already holds the answer when it
 * is returned. One shows through an IViewService with no owner, the other over a given parent
 * window.
 */
using System.Windows;
using SyvoVex.Models;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Common
{
    /// <summary>
    /// Asks the user to confirm the cancellation of a process: YES approves it, NO or closing the dialog does not.
    /// </summary>
    public static class WindowConfirmDialogHelper
    {
        public static bool IsUserApproveCancelation(IViewService viewService, string header, string message)
        {
            var approved = false;
            viewService.ShowDialog(ConfirmationModel(header, message, () => approved = true), (Window)null);
            return approved;
        }

        public static bool IsUserApproveCancelation(Window parentWindow, string header, string message)
        {
            var approved = false;
            ZenvatroMessageWindow.ShowDialog(ConfirmationModel(header, message, () => approved = true), parentWindow);
            return approved;
        }

        private static ZenvatroMessageWindowViewModel ConfirmationModel(string header, string message, System.Action approve)
        {
            var model = new ZenvatroMessageWindowViewModel
            {
                Header = header,
                Message = message,
                LeftButtonText = "YES",
                RightButtonText = "NO",
                LeftButtonCommand = new Command(window =>
                {
                    approve();
                    (window as Window)?.Close();
                })
            };
            // NO reuses the close command, so NO and closing the window both leave the flag false.
            model.RightButtonCommand = model.CloseCommand;
            return model;
        }
    }
}
