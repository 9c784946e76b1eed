/*
 * A message control that binds to its own Text and ExternalHyperlink properties and opens any
 * followed link through ProcessHelper.NavigateByUrl.
 */
#region

using System.Windows.Controls;
using System.Windows.Navigation;
using SyvoVex.Services.Common;

#endregion

namespace SyvoVex.Views.Import.Children;

/// <summary>
///     LearnMoreExternalMessageControl.xaml 的交互逻辑
/// </summary>
public partial class LearnMoreExternalMessageControl : UserControl
{
    public LearnMoreExternalMessageControl()
    {
        InitializeComponent();
        DataContext = this;
    }

    public string Text { get; set; }

    public string ExternalHyperlink { get; set; }

    private void NavigateToViewMore(object sender, RequestNavigateEventArgs e)
    {
        ProcessHelper.NavigateByUrl(e.Uri.AbsoluteUri);
        // Marking the request handled stops a hosting navigator from also navigating to the link.
        e.Handled = true;
    }
}
