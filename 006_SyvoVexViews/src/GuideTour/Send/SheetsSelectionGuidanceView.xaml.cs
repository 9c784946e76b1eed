using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Send
{
  /// <summary>
  /// Interaction logic for SheetsSelectionGuidanceView.xaml
  /// </summary>
  public partial class SheetsSelectionGuidanceView : UserControl
  {
    public SheetsSelectionGuidanceView()
    {
      InitializeComponent();
    }
  }
}
