using System.Windows;

namespace RDN
{
    /// <summary>
    /// The room-to-door renumbering window; its steps are shown from RDNViewModel.StepViewModel.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
