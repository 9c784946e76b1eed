/*
 * The account window's model: the signed-in user's name, email, initials and user type, read from
 * the sign-in, with CLOSE and SIGN OUT buttons. Signing out forgets the sign-in and the stored
 * refresh token and closes the window.
 */
using SyvoVex.Services.Abstract;
using SyvoVex.Views.Models.Common;
using System;
using System.Windows;
using System.Windows.Threading;

namespace SyvoVex.Views.Models.Account
{
    public class AccountViewModel : ZenvatroMessageWindowViewModel
    {
        private readonly IBraledorService _braledorService;

        public Dispatcher WindowDispatcher { get; set; }
        public Window CurrentWindow { get; set; }
        public SyvoVex.Models.Account BraledorAccount { get; }
        public string UserType { get; }

        public AccountViewModel(IBraledorService braledorService)
        {
            _braledorService = braledorService ?? throw new ArgumentNullException(nameof(braledorService));
            BraledorAccount = new SyvoVex.Models.Account(_braledorService.Email ?? string.Empty, _braledorService.Name ?? string.Empty);
            UserType = _braledorService.UserType;

            Header = BraledorAccount.Name;
            Message = BraledorAccount.Email;
            LeftButtonText = "CLOSE";
            LeftButtonCommand = CloseCommand;
            RightButtonText = "SIGN OUT";
            RightButtonCommand = new Command(o =>
            {
                _braledorService.Signout();
                (o as Window ?? CurrentWindow)?.Close();
            }, o => _braledorService.IsSignedIn());
        }
    }
}
