/*
 * Code-behind for the not-shared-parameter "view more" window, which loads its XAML and then has
 * WindowFrameHelper frame it.
 */
using System.Windows;
using SyvoVex.Views.Common;

namespace SyvoVex.Views.Import.Children.SelectParameterWarnings
{
    public partial class NotSharedParameterViewMoreWindow : Window
    {
        public NotSharedParameterViewMoreWindow()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this, true);
        }
    }
}
