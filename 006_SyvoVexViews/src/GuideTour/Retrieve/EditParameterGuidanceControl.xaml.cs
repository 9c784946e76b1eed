using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Retrieve
{
  /// <summary>
  /// Interaction logic for EditParameterGuidanceControl.xaml
  /// </summary>
  public partial class EditParameterGuidanceControl : UserControl
  {
    public EditParameterGuidanceControl()
    {
      InitializeComponent();
    }
  }
}
