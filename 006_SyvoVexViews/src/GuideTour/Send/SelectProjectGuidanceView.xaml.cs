/*
 * Code-behind for a send guide-tour user control that keeps no state and only instantiates its
 * XAML content.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Send
{
    /// <summary>
    /// Interaction logic for SelectProjectGuidanceView.xaml
    /// </summary>
    public partial class SelectProjectGuidanceView : UserControl
    {
        public SelectProjectGuidanceView()
        {
            InitializeComponent();
        }
    }
}
