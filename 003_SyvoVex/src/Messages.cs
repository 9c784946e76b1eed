using System;
using System.Windows;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Common;

namespace SyvoVex;

/// <summary>
/// Messages the commands show the user.
/// </summary>
public static class Messages
{
    /// <summary>
    /// Tells where a file was saved when no program is associated with its type.
    /// </summary>
    public static void ShowSaveFileMessage(string path)
    {
        ZenvatroMessageWindow.ShowDialog(new ZenvatroMessageWindowViewModel
        {
            Header = "File Saved",
            Message = $"The file was saved to{Environment.NewLine}{path}",
            IsRightButtonEnabled = true,
            RightButtonText = "OK",
            RightButtonCommand = new Command(o => (o as Window)?.Close())
        });
    }
}
