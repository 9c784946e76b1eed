/*
 * Wizard step for choosing a schedule; the code-behind only loads the XAML, including a popup
 * named for the no-schedules case.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.AdvRetrieve.Children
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
