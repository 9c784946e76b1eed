using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Send
{
  /// <summary>
  /// Interaction logic for ReviewGuidanceOfflineView.xaml
  /// </summary>
  public partial class ReviewGuidanceOfflineView : UserControl
  {
    public ReviewGuidanceOfflineView()
    {
      InitializeComponent();
    }
  }
}
