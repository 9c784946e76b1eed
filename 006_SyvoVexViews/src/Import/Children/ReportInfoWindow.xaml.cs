/*
 * Code-behind for a window that loads its XAML and then has WindowFrameHelper frame it.
 */
using System.Windows;
using SyvoVex.Views.Common;

namespace SyvoVex.Views.Import.Children
{
    public partial class ReportInfoWindow : Window
    {
        public ReportInfoWindow()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this, true);
        }
    }
}
