/*
 * Code-behind for this user control; the constructor only loads its XAML content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.PlanTools.ScheduleEditor.AssistanceForDiscovery
{
    /// <summary>
    /// Interaction logic for ItemizationsControl.xaml
    /// </summary>
    public partial class ItemizationsControl : UserControl
    {
        public ItemizationsControl()
        {
            InitializeComponent();
        }
    }
}
