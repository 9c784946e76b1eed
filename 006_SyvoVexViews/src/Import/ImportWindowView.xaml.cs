/*
 * A framed window that also runs WindowFrameHelper.ModalWindowSourceInitialized once its native
 * window handle has been created.
 */
#region

using System.Windows;
using SyvoVex.Views.Common;

#endregion

namespace SyvoVex.Views.Import;

/// <summary>
///     ImportWindowView.xaml 的交互逻辑
/// </summary>
public partial class ImportWindowView : Window
{
    public ImportWindowView()
    {
        InitializeComponent();
        WindowFrameHelper.CreateFrameToWindow(this, true);
        SourceInitialized += WindowFrameHelper.ModalWindowSourceInitialized;
    }
}
