/*
 * Shows a parameter-not-active message. Its DataContext is itself, so the XAML binds to
 * ParameterName and AddParameterCommand, which may be null.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace SyvoVex.Views.Import.Children.SelectParameterWarnings
{
    public partial class ParameterNotActiveMessageControl : UserControl
    {
        public ICommand? AddParameterCommand { get; set; }
        public string ParameterName { get; set; }

        public ParameterNotActiveMessageControl()
        {
            InitializeComponent();
            DataContext = this;
        }
    }
}
