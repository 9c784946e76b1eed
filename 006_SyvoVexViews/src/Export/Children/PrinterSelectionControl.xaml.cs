/*
 * A user control that loads its layout and sends hyperlinks clicked inside it to a shared process
 * helper, which opens them by URL.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using SyvoVex.Services.Common;

namespace SyvoVex.Views.Export.Children
{
    /// <summary>
    /// Interaction logic for PrinterSelectionControl.xaml
    /// </summary>
    public partial class PrinterSelectionControl : UserControl
    {
        public PrinterSelectionControl()
        {
            InitializeComponent();
        }
        
        private void NavigateToViewMore(object sender, RequestNavigateEventArgs e)
        {
            ProcessHelper.NavigateByUrl(e.Uri.AbsoluteUri);
            // Marking the event handled stops WPF from also navigating the hosting frame to the
            // link.
            e.Handled = true;
        }
    }
}
