/*
 * Help window whose constructor loads its XAML and then passes the window to
 * WindowFrameHelper.CreateFrameToWindow with true.
 */
using System.Windows;
using SyvoVex.Services;
using SyvoVex.Views.Common;

namespace SyvoVex.Views.Help
{
  /// <summary>
  /// Interaction logic for HelpWindow.xaml
  /// </summary>
  public partial class HelpWindow : Window
  {
    #region Constructors

    public HelpWindow()
    {
      InitializeComponent();
      WindowFrameHelper.CreateFrameToWindow(this, true);
    }
    #endregion Constructors

  }
}
