/*
 * Code-behind for a user control that binds to itself and sends hyperlink navigation requests to
 * ProcessHelper, which is given the link's absolute URI.
 */
using SyvoVex.Services.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace SyvoVex.Views.OtherTools
{
    public partial class ExportDoorScheduleLearnMore : UserControl
    {
        public ICommand LearnMoreCommand { get; set; }
        public ExportDoorScheduleLearnMore()
        {
            InitializeComponent();

            // Setting the DataContext to the control itself lets its XAML bind directly to
            // LearnMoreCommand.
            DataContext = this;
        }

        private void NavigateToViewMore(object sender, RequestNavigateEventArgs e)
        {
            ProcessHelper.NavigateByUrl(e.Uri.AbsoluteUri);
            // Marking the event handled stops WPF from doing its own navigation for the link.
            e.Handled = true;
        }
    }
}
