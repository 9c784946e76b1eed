/*
 * Sign-in window that, once loaded, passes its dispatcher and itself to its SignInViewModel and
 * then starts sign-in.
 */
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Account;
using System.Windows;
using System.Windows.Controls;

namespace SyvoVex.Views.Account
{
    /// <summary>
    /// Interaction logic for SignInView.xaml
    /// </summary>
    public partial class SignInView : Window
    {

        public SignInView()
        {
            InitializeComponent();
            WindowFrameHelper.CreateFrameToWindow(this);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as SignInViewModel;
            var dispatcher = signInMainWindow.Dispatcher;
            model.WindowDispatcher = dispatcher;
            model.CurrentWindow = signInMainWindow;
            // This call comes last, after the model holds the dispatcher and window it may use;
            // without a SignInViewModel in DataContext, the lines above throw first.
            model.StartSignInProcess();
        }
    }
}
