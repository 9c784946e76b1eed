/*
 * Code-behind for a window that gets a helper-built frame and hooks the helper's modal handler to
 * SourceInitialized.
 */
using SyvoVex.Views.Common;
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.OtherTools
{
    /// <summary>
    /// ExportScheduleView.xaml 的交互逻辑
    /// </summary>
    public partial class ExportScheduleView : Window
    {
        public ExportScheduleView()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this,true);
            // SourceInitialized is raised once the native window handle exists, which is later
            // than this constructor runs.
            SourceInitialized += WindowFrameHelper.ModalWindowSourceInitialized;
        }
    }
}
