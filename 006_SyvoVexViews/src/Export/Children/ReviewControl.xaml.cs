using System.Windows.Controls;

namespace SyvoVex.Views.Export.Children
{
    /// <summary>
    /// Interaction logic for ReviewControl.xaml
    /// </summary>
    public partial class ReviewControl : UserControl
    {
        public ReviewControl()
        {
            InitializeComponent();
        }
    }
}
