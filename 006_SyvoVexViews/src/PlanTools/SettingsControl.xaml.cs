/*
 * A settings panel whose only behaviour is loading its WPF layout when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.PlanTools
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        public SettingsControl()
        {
            // Loads the panel's layout from its XAML markup.
            InitializeComponent();
        }
    }
}
