/*
 * A window that only loads its markup and applies the shared WindowFrameHelper frame setup.
 */
#region

using System.Windows;
using SyvoVex.Views.Common;

#endregion

namespace SyvoVex.Views.Import.Children;

/// <summary>
///     ImportMoreView.xaml 的交互逻辑
/// </summary>
public partial class ImportMoreView : Window
{
    public ImportMoreView()
    {
        InitializeComponent();
        WindowFrameHelper.CreateFrameToWindow(this, true);
    }
}
