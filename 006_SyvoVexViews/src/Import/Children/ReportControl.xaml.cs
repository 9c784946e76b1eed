/*
 * A tree-view control that swallows repeated left clicks before the tree sees them.
 */
#region

using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace SyvoVex.Views.Import.Children;

/// <summary>
///     ReportControl.xaml 的交互逻辑
/// </summary>
public partial class ReportControl : UserControl
{
    public ReportControl()
    {
        InitializeComponent();
    }

    private void TreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Handling the preview event for double and later clicks keeps tree items from reacting to
        // them, for example by toggling expansion on a double-click.
        if (e.ClickCount > 1) e.Handled = true;
    }
}
