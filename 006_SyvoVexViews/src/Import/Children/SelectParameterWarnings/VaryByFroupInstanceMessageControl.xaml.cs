/*
 * User control that serves as the data source for its own XAML and exposes ParameterName and
 * LearnMoreCommand.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace SyvoVex.Views.Import.Children.SelectParameterWarnings
{
  /// <summary>
  /// Interaction logic for VaryByFroupInstanceMessageControl.xaml
  /// </summary>
  public partial class VaryByFroupInstanceMessageControl : UserControl
  {
    public string ParameterName { get; set; }
    public ICommand LearnMoreCommand { get; set; }

    public VaryByFroupInstanceMessageControl()
    {
      InitializeComponent();
      // Set after InitializeComponent, so the elements built from the XAML inherit it and their
      // bindings reach both properties on this instance.
      DataContext = this;
    }
  }
}
