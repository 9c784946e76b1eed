/*
 * Send guide-tour user control whose code-behind does nothing but call InitializeComponent to
 * build the XAML-declared elements.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Send
{
    /// <summary>
    /// Interaction logic for PrinterSelectionGuidanceView.xaml
    /// </summary>
    public partial class PrinterSelectionGuidanceView : UserControl
    {
        public PrinterSelectionGuidanceView()
        {
            InitializeComponent();
        }
    }
}
