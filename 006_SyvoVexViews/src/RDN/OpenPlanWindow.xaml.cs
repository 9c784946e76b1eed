using System.Windows;

namespace RDN
{
    /// <summary>
    /// Asks for the plan to open when RDR starts on a sheet (OpenPlanViewModel).
    /// </summary>
    public partial class OpenPlanWindow : Window
    {
        public OpenPlanWindow()
        {
            InitializeComponent();
        }
    }
}
