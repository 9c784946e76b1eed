/*
 * Code-behind for a send guide-tour user control, limited to loading the layout declared in its
 * XAML file.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Send
{
  /// <summary>
  /// Interaction logic for SummaryAndReportGuidanceOfflineView.xaml
  /// </summary>
  public partial class SummaryAndReportGuidanceOfflineView : UserControl
  {
    public SummaryAndReportGuidanceOfflineView()
    {
      InitializeComponent();
    }
  }
}
