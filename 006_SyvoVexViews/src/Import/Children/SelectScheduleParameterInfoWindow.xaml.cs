/*
 * Code-behind for the schedule parameter info window, which loads its XAML and then has
 * WindowFrameHelper frame it.
 */
using System.Windows;
using SyvoVex.Views.Common;

namespace SyvoVex.Views.Import.Children
{
    public partial class SelectScheduleParameterInfoWindow : Window
    {
        public SelectScheduleParameterInfoWindow()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this, true);
        }
    }
}
