/*
 * Plain code-behind: constructing this send guide-tour control loads the elements declared in its
 * XAML, nothing more.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Send
{
    /// <summary>
    /// Interaction logic for SelectSchedulesGuidanceView.xaml
    /// </summary>
    public partial class SelectSchedulesGuidanceView : UserControl
    {
        public SelectSchedulesGuidanceView()
        {
            InitializeComponent();
        }
    }
}
