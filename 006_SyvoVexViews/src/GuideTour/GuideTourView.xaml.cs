using System.Windows;
using System.Windows.Controls;
using SyvoVex.Services;
using SyvoVex.Views.Common;

namespace SyvoVex.Views.GuideTour
{
  /// <summary>
  /// Interaction logic for GuideTourView.xaml
  /// </summary>
  public partial class GuideTourView : Window
  {
    //Constructor
    #region Constructors

    public GuideTourView()
    {
      InitializeComponent();
      WindowFrameHelper.CreateFrameToWindow(this, true);
    }
    #endregion Constructors

    private void ContentControl_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
    {
      // This check is to hide the Guide-Tour window when the template is unloaded.
      if ((e.Source as ContentControl).Visibility == Visibility.Collapsed || (e.Source as ContentControl).Visibility == Visibility.Hidden)
        Window.GetWindow(sender as DependencyObject).Visibility = Visibility.Collapsed;
      else
      // This check is to make the Guide-Tour window visible when the template is loaded.
      Window.GetWindow(sender as DependencyObject).Visibility = Visibility.Visible;
    }
  }
}
