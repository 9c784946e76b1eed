/*
 * Account window that, once loaded, hands its dispatcher and itself to the AccountViewModel in its
 * DataContext.
 */
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Account;
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.Account
{
    /// <summary>
    /// Interaction logic for AccountView.xaml
    /// </summary>
    public partial class AccountView : Window
    {
        public AccountView()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext must already hold an AccountViewModel when the window loads; otherwise
            // the as-cast gives null and the next assignment throws.
            var model = this.DataContext as AccountViewModel;
            var dispatcher = accountMainWindow.Dispatcher;
            model.WindowDispatcher = dispatcher;
            model.CurrentWindow = accountMainWindow;
        }
    }
}
