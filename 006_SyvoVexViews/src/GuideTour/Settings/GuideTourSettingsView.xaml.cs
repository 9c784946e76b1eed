/*
 * Guide-tour settings window whose constructor loads its XAML, then passes itself to
 * WindowFrameHelper.CreateFrameToWindow.
 */
using System.Windows;
using SyvoVex.Services;
using SyvoVex.Views.Common;

namespace SyvoVex.Views.GuideTour.Settings
{
  /// <summary>
  /// Interaction logic for GuideTourSettingsView.xaml
  /// </summary>
  public partial class GuideTourSettingsView : Window
  {
    #region Constructors

    public GuideTourSettingsView()
    {
      InitializeComponent();
      // Kept after InitializeComponent so the helper gets a window whose XAML content has already
      // been created.
      WindowFrameHelper.CreateFrameToWindow(this, true);
    }
    #endregion Constructors

  }
}
