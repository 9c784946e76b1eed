/*
 * Wizard step for choosing data options; the code-behind only loads the XAML, with its info popup
 * and options combo box.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.AdvRetrieve.Children
{
    /// <summary>
    /// Interaction logic for SelectDataOptionsControl.xaml
    /// </summary>
    public partial class SelectDataOptionsControl : UserControl
    {
        public SelectDataOptionsControl()
        {
            InitializeComponent();
        }
    }
}
