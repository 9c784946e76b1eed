/*
 * A user control whose code-behind only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.Export.Children
{
    /// <summary>
    /// Interaction logic for ReferenceLinkedModelControl.xaml
    /// </summary>
    public partial class ReferenceLinkedModelControl : UserControl
    {
        public ReferenceLinkedModelControl()
        {
            InitializeComponent();
        }
    }
}
