/*
 * Code-behind for a send guide-tour user control; the constructor only loads its XAML markup and
 * adds nothing else.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Send
{
    /// <summary>
    /// Interaction logic for FileSelectionGuidanceView.xaml
    /// </summary>
    public partial class FileSelectionGuidanceView : UserControl
    {
        public FileSelectionGuidanceView()
        {
            InitializeComponent();
        }
    }
}
