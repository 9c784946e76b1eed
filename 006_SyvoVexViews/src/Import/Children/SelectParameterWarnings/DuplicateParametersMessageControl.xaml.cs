/*
 * Shows a duplicate-parameter message; its DataContext is itself, so the XAML binds to
 * ParameterName, which raises no change notice.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.Import.Children.SelectParameterWarnings
{
    public partial class DuplicateParametersMessageControl : UserControl
    {
        public string ParameterName { get; set; }

        public DuplicateParametersMessageControl()
        {
            InitializeComponent();
            DataContext = this;
        }
    }
}
