/*
 * Shows a hidden-parameter message; its DataContext is itself, so the XAML binds to ParameterName,
 * which raises no change notice.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.Import.Children.SelectParameterWarnings
{
    public partial class HiddenParameterMessageControl : UserControl
    {
        public string ParameterName { get; set; }

        public HiddenParameterMessageControl()
        {
            InitializeComponent();
            DataContext = this;
        }
    }
}
