/*
 * Code-behind for a user control whose tree view handles bring-into-view requests by finding the
 * first ScrollViewer below it and scrolling that viewer to its left edge.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SyvoVex.Views.OtherTools
{
    /// <summary>
    /// SelectExportSchedulesControl.xaml 的交互逻辑
    /// </summary>
    public partial class SelectExportSchedulesControl : UserControl
    {
        public SelectExportSchedulesControl()
        {
            InitializeComponent();
        }

        private void TreeView_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Resets the horizontal scroll to the left, then marks the event handled so the
            // default bring-into-view scroll does not run.
            GetScrollViewer(sender as UIElement).ScrollToLeftEnd();
            e.Handled = true;
        }

        /// <summary>
        /// Searches depth-first. Each child is tested directly, and if it is not a ScrollViewer,
        /// the loop's increment step searches that child's subtree before moving to the next child.
        /// The search stops at the first match, and the method returns null for a null element or
        /// when nothing is found.
        /// </summary>
        public static ScrollViewer GetScrollViewer(UIElement element)
        {
            if (element == null)
            {
                return null;
            }
            ScrollViewer scrollViewer = null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element) && scrollViewer == null; scrollViewer = GetScrollViewer(VisualTreeHelper.GetChild(element, i) as UIElement), i++)
            {
                if (VisualTreeHelper.GetChild(element, i) is ScrollViewer)
                {
                    scrollViewer = (ScrollViewer)VisualTreeHelper.GetChild(element, i);
                    break;
                }
            }

            return scrollViewer;
        }
    }
}
