/*
 * Shows an out-of-date data warning. It binds to itself, so the two date strings display as given,
 * and its hyperlink opens through ProcessHelper.
 */
using System.Windows.Controls;
using System.Windows.Navigation;
using SyvoVex.Services.Common;

namespace SyvoVex.Views.Import.Children.SelectProjectWarnings
{
    public partial class DataOutOfDateControl : UserControl
    {
        public string DataProvidedDate { get; set; }
        public string LastSharedDate { get; set; }

        public DataOutOfDateControl()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// Uses the absolute form of the link's URI.
        /// </summary>
        private void NavigateToViewMore(object sender, RequestNavigateEventArgs e)
        {
            ProcessHelper.NavigateByUrl(e.Uri.AbsoluteUri);
            // Marking the event handled stops it from routing any further.
            e.Handled = true;
        }
    }
}
