/*
 * Shows the drawing-sharing reminder and opens its hyperlinks through ProcessHelper by absolute
 * URL instead of navigating inside the control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using SyvoVex.Services.Common;

namespace SyvoVex.Views.Export.Children;

public partial class ShareDrawingsReminderControl: UserControl
{
    public ShareDrawingsReminderControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Обработка перехода по гиперссылкам.
    /// </summary>
    private void NavigateToLearnMore(object sender, RequestNavigateEventArgs e)
    {
        ProcessHelper.NavigateByUrl(e.Uri.AbsoluteUri);
        // Marking the event handled stops WPF from also trying to navigate to the link itself.
        e.Handled = true;
    }
}
