using System.Windows;

namespace SyvoVex.Views.PlanTools
{
    /// <summary>
    /// Lists the rooms of the RDR selection step (ListOptionsViewModel).
    /// </summary>
    public partial class ListOptionsWindow : Window
    {
        public ListOptionsWindow()
        {
            InitializeComponent();
        }
    }
}
