using System.Windows;

namespace SyvoVex.Views.PlanTools
{
    /// <summary>
    /// The RDR settings dialog: hosts SettingsControl over the view model's SettingsViewModel, with
    /// its apply and close commands.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
        }
    }
}
