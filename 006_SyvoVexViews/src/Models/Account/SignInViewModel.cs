/*
 * Runs sign-in through the injected service on a background thread and closes the current window
 * once the service reports a signed-in state. The constructor wires the left button to close the
 * window passed as its parameter, the right button to start sign-in, and the service's login
 * callback to check the result on the UI dispatcher. WindowDispatcher and CurrentWindow must be
 * assigned before that callback fires.
 */
using SyvoVex.Services.Abstract;
using SyvoVex.Views.Models.Common;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace SyvoVex.Views.Models.Account
{
    public class SignInViewModel : ZenvatroMessageWindowViewModel
    {
        private readonly IBraledorService _braledorService;
        private readonly IAuthService _authService;

        /// <summary>
        /// Holds the most recently started sign-in thread; each call to StartSignInProcess replaces
        /// it.
        /// </summary>
        private Thread thread = null;
        private delegate void AsyncUIAction();
        private AsyncUIAction doSignInFunction;


        public Dispatcher WindowDispatcher { get; set; }
        public Window CurrentWindow { get; set; }
        public SyvoVex.Models.Account BraledorAccount { get; }

        public SignInViewModel(IBraledorService braledorService, IAuthService authService)
        {
            _braledorService = braledorService ?? throw new ArgumentNullException(nameof(braledorService));
            _authService = authService ?? throw new ArgumentNullException(nameof(authService));
            doSignInFunction = DoSignIn;

            LeftButtonCommand = new Command(o =>
            {
                var window = o as Window;
                window?.Close();
            }, null);
            RightButtonCommand = new Command(o => StartSignInProcess(), null);

            // The callback is marshalled through WindowDispatcher, so the window is closed on its
            // own thread. If the service is still not signed in, the window stays open.
            _braledorService.LoginCallback = () =>
            {
                WindowDispatcher.Invoke(() =>
                {
                    if (_braledorService.IsSignedIn())
                    {
                        CurrentWindow.Close();
                    }
                });
            };
        }

        public void StartSignInProcess()
        {
            ThreadStart threadStart = new ThreadStart(() => doSignInFunction());
            this.thread = new Thread(threadStart);
            // A background thread does not keep the process alive after the windows close.
            this.thread.IsBackground = true;
            // The apartment state has to be set before Start, or the call throws.
            this.thread.SetApartmentState(ApartmentState.MTA);
            this.thread.Start();
        }

        private void DoSignIn()
        {
            _braledorService.Login();
        }
    }
}
