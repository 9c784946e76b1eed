/*
 * Shows a not-shared-parameter message; its DataContext is itself, so the XAML binds to
 * LearnMoreCommand, which the host must assign.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace SyvoVex.Views.Import.Children.SelectParameterWarnings
{
    public partial class NotSharedParameterWithLearnMoreMessageControl : UserControl
    {
        public ICommand LearnMoreCommand { get; set; }

        public NotSharedParameterWithLearnMoreMessageControl()
        {
            InitializeComponent();
            DataContext = this;
        }
    }
}
