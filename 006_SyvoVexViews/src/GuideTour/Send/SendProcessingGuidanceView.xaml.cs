/*
 * Send guide-tour user control with no code-behind logic; its constructor only builds the
 * XAML-declared content.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Send
{
    /// <summary>
    /// Interaction logic for SendProcessingGuidanceView.xaml
    /// </summary>
    public partial class SendProcessingGuidanceView : UserControl
    {
        public SendProcessingGuidanceView()
        {
            InitializeComponent();
        }
    }
}
