/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.OtherTools
{
    /// <summary>
    /// SaveSchedulesControl.xaml 的交互逻辑
    /// </summary>
    public partial class SaveSchedulesControl : UserControl
    {
        public SaveSchedulesControl()
        {
            InitializeComponent();
        }
    }
}
