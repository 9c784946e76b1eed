/*
 * A window that loads its XAML layout and then has the shared frame helper attach a window frame
 * to it.
 */
using System.Windows;

namespace SyvoVex.Views.Export.Children
{
    /// <summary>
    /// Interaction logic for ExcludeRoomsViewMore.xaml
    /// </summary>
    public partial class ExcludeRoomsViewMore : Window
    {
        public ExcludeRoomsViewMore()
        {
            InitializeComponent();
            Common.WindowFrameHelper.CreateFrameToWindow(this, true);

        }
    }
}
