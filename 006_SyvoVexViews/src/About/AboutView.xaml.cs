/*
 * About window whose XAML style routes every Hyperlink's RequestNavigate to NavigateToViewMore,
 * which opens the link's absolute URI through ProcessHelper.
 */
using SyvoVex.Services.Common;
using SyvoVex.Views.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace SyvoVex.Views.About
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : Window
    {

        public AboutView()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this);
        }

        private void NavigateToViewMore(object sender, RequestNavigateEventArgs e)
        {
            ProcessHelper.NavigateByUrl(e.Uri.AbsoluteUri);
            // Marking the event handled stops it from travelling further once the link has been
            // opened.
            e.Handled = true;
        }
    }
}
