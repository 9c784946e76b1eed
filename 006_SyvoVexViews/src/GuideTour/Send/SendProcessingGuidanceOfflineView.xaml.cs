/*
 * Code-behind for a send guide-tour user control; construction loads its XAML markup and adds no
 * logic.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Send
{
  /// <summary>
  /// Interaction logic for SendProcessingGuidanceOfflineView.xaml
  /// </summary>
  public partial class SendProcessingGuidanceOfflineView : UserControl
  {
    public SendProcessingGuidanceOfflineView()
    {
      InitializeComponent();
    }
  }
}
