/*
 * Code-behind for the project selection control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.Import.Children
{
    public partial class SelectProjectControl : UserControl
    {
        public SelectProjectControl()
        {
            InitializeComponent();
        }
    }
}
