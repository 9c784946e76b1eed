/*
 * User control code-behind whose constructor just builds the visual tree declared in the paired
 * XAML.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Retrieve
{
    /// <summary>
    /// Interaction logic for SelectScheduleControl.xaml
    /// </summary>
    public partial class SelectScheduleControl : UserControl
    {
        public SelectScheduleControl()
        {
            InitializeComponent();
        }
    }
}
