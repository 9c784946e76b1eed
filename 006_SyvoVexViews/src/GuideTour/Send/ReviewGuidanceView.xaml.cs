using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Send
{
  /// <summary>
  /// Interaction logic for ReviewGuidanceView.xaml
  /// </summary>
  public partial class ReviewGuidanceView : UserControl
  {
    public ReviewGuidanceView()
    {
      InitializeComponent();
    }
  }
}
