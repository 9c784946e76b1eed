using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Send
{
  /// <summary>
  /// Interaction logic for SummaryAndReportGuidanceView.xaml
  /// </summary>
  public partial class SummaryAndReportGuidanceView : UserControl
  {
    public SummaryAndReportGuidanceView()
    {
      InitializeComponent();
    }
  }
}
