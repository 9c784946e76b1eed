/*
 * Hosts the report tree and keeps double-clicks from reaching it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SyvoVex.Views.AdvRetrieve.Children
{
    /// <summary>
    /// Interaction logic for ReportControl.xaml
    /// </summary>
    public partial class ReportControl : UserControl
    {
        public ReportControl()
        {
            InitializeComponent();
        }

        private void TreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handling clicks whose ClickCount is above one in the preview stage stops the
            // TreeView from acting on double-clicks.
            if (e.ClickCount > 1)
            {
                e.Handled = true;
            }
        }
    }
}
