/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.StaticSchedule.Children
{
    public partial class SelectOptionControl : UserControl
    {
        public SelectOptionControl()
        {
            InitializeComponent();
        }
    }
}
