/*
 * Code-behind for a settings user control; its constructor only loads the XAML content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.OtherTools
{
    /// <summary>
    /// ExportSchedulesSettingsControl.xaml 的交互逻辑
    /// </summary>
    public partial class ExportSchedulesSettingsControl : UserControl
    {
        public ExportSchedulesSettingsControl()
        {
            InitializeComponent();
        }
    }
}
