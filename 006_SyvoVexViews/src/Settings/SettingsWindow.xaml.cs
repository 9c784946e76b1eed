using System.Windows;
using SyvoVex.Views.Common;

namespace SyvoVex.Views.Settings
{
    /// <summary>
    /// The settings manager's window; its DataContext is a SettingsWindowViewModel.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this);
        }
    }
}
