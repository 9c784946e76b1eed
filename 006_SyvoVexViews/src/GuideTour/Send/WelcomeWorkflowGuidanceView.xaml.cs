/*
 * Send guide-tour user control whose code-behind only runs InitializeComponent to create the
 * elements declared in its XAML.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Send
{
    /// <summary>
    /// Interaction logic for WelcomeWorkflowGuidanceView.xaml
    /// </summary>
    public partial class WelcomeWorkflowGuidanceView : UserControl
    {
        public WelcomeWorkflowGuidanceView()
        {
            InitializeComponent();
        }
    }
}
