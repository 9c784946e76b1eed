/*
 * A framed window that binds to itself, offers a CloseCommand, and opens followed hyperlinks
 * through ProcessHelper.NavigateByUrl using their absolute URI.
 */
#region

using System.Windows;
using System.Windows.Input;
using SyvoVex.Services.Common;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Common;

#endregion

namespace SyvoVex.Views.Import.Children;

/// <summary>
///     ModifyScheduleViewMoreWindow.xaml 的交互逻辑
/// </summary>
public partial class ModifyScheduleViewMoreWindow : Window
{
    public ModifyScheduleViewMoreWindow()
    {
        InitializeComponent();
        WindowFrameHelper.CreateFrameToWindow(this, true);
        // The command closes whatever window is supplied as its parameter, so the binding must
        // pass the window to close.
        CloseCommand = new Command(o => (o as Window).Close());
        DataContext = this;
    }

    public ICommand CloseCommand { get; }

    private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
    {
        ProcessHelper.NavigateByUrl(e.Uri.AbsoluteUri);
        e.Handled = true;
    }
}
