/*
 * User control whose XAML bindings use the control itself as their data source.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.Import.Children.SelectParameterWarnings
{
  /// <summary>
  /// Interaction logic for ParameterNotDefinedMessageControl.xaml
  /// </summary>
  public partial class ParameterNotDefinedMessageControl : UserControl
  {
    public string ParameterName { get; set; }

    public ParameterNotDefinedMessageControl()
    {
      InitializeComponent();
      // Set after InitializeComponent, so the elements built from the XAML inherit it and their
      // bindings can reach ParameterName on this instance.
      DataContext = this;
    }
  }
}
