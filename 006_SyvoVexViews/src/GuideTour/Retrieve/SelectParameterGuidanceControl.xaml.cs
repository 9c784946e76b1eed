/*
 * Code-behind for a retrieve guide-tour user control; construction only loads its XAML markup.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Retrieve
{
  /// <summary>
  /// Interaction logic for SelectParameterGuidanceControl.xaml
  /// </summary>
  public partial class SelectParameterGuidanceControl : UserControl
  {
    public SelectParameterGuidanceControl()
    {
      InitializeComponent();
    }
  }
}
