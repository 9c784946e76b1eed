using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Retrieve
{
  /// <summary>
  /// Interaction logic for ReportGuidanceControl.xaml
  /// </summary>
  public partial class ReportGuidanceControl : UserControl
  {
    public ReportGuidanceControl()
    {
      InitializeComponent();
    }
  }
}
