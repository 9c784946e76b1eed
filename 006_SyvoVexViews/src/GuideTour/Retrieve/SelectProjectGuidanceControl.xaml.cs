/*
 * Code-behind for a retrieve guide-tour user control; it holds no logic beyond loading its XAML
 * layout.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.GuideTour.Retrieve
{
    /// <summary>
    /// Interaction logic for SelectProjectGuidanceControl.xaml
    /// </summary>
    public partial class SelectProjectGuidanceControl : UserControl
    {
        public SelectProjectGuidanceControl()
        {
            InitializeComponent();
        }
    }
}
