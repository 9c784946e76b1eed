/*
 * Shows a missing-parameter message. Its DataContext is itself, so the XAML binds to ParameterName
 * and ModelName, which raise no change notice.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.Import.Children.SelectParameterWarnings
{
    public partial class MissingParameterMessageControl : UserControl
    {
        public string ParameterName { get; set; }
        public string ModelName { get; set; }

        public MissingParameterMessageControl()
        {
            InitializeComponent();
            DataContext = this;
        }
    }
}
