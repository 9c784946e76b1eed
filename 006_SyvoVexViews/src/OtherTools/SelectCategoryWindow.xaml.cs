/*
 * Code-behind for a framed window whose list box handler swallows bring-into-view requests.
 */
using SyvoVex.Views.Common;
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.OtherTools
{
    /// <summary>
    /// SelectCategoryWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectCategoryWindow : Window
    {
        public SelectCategoryWindow()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this, true);
        }

        private void ListBox_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Handling the request stops the list from scrolling by itself when an item takes
            // focus or is selected.
            e.Handled = true;
        }
    }
}
