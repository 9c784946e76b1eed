/*
 * Wizard step for choosing a project; the code-behind only loads the XAML, which holds a search
 * text box.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.AdvRetrieve.Children
{
    /// <summary>
    /// Interaction logic for SelectProjectControl.xaml
    /// </summary>
    public partial class SelectProjectControl : UserControl
    {
        public SelectProjectControl()
        {
            InitializeComponent();
        }
    }
}
