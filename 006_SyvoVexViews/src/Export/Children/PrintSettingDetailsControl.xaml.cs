/*
 * A user control whose code-behind only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.Export.Children
{
    /// <summary>
    /// Interaction logic for PrintSettingDetailsControl.xaml
    /// </summary>
    public partial class PrintSettingDetailsControl : UserControl
    {
        public PrintSettingDetailsControl()
        {
            InitializeComponent();
        }
    }
}
