/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace SyvoVex.Views.Import.Children
{
    public partial class RetrieveReviewControl : UserControl
    {
        public RetrieveReviewControl()
        {
            InitializeComponent();
        }
    }
}
