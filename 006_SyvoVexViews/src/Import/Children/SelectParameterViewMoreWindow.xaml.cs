/*
 * Code-behind for a "view more" window that loads its XAML and then has WindowFrameHelper frame
 * it.
 */
using System.Windows;
using SyvoVex.Views.Common;

namespace SyvoVex.Views.Import.Children
{
    public partial class SelectParameterViewMoreWindow : Window
    {
        public SelectParameterViewMoreWindow()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this, true);
        }
    }
}
