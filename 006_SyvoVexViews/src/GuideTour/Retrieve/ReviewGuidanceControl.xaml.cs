using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Retrieve
{
  /// <summary>
  /// Interaction logic for ReviewGuidanceControl.xaml
  /// </summary>
  public partial class ReviewGuidanceControl : UserControl
  {
    public ReviewGuidanceControl()
    {
      InitializeComponent();
    }
  }
}
