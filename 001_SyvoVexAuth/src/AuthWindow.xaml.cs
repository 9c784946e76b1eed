/*
 * Runs a whole sign-in or sign-out as soon as the window is initialized. It first registers a
 * fallback assembly resolver and ends other running copies of this process. It then hands the
 * WebBrowser to AuthBrowser and awaits AuthenticationProvider's logout, or its login, whose result
 * goes into the static _token. Whatever the outcome, the window then closes itself and shuts down
 * the dispatcher, which ends the loop started in App.Main.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SyvoVex.Services;
using ZenvatroPlugin.Application.API.Abstract.Auth;

namespace SyvoVex.Auth
{
    /// <summary>
    /// Interaction logic for AuthWindow.xaml
    /// </summary>
    public partial class AuthWindow : Window
    {
        private const string _authProcessName = "SyvoVex.Auth";

        /// <summary>
        /// Static so that App.TokenString can still read it after the window has closed.
        /// </summary>
        private static string _token = string.Empty;

        public static string TokenString => _token;
        public static bool OnInitializedFinished { get; private set; } = false;

        private static AuthenticationProvider _authenticationProvider;
        internal static AuthenticationProvider AuthenticationProvider => _authenticationProvider ??= new AuthenticationProvider(new XmlSettingsConfigurationManager());

        public AuthWindow()
        {
            OnInitializedFinished = false;
            InitializeComponent();
        }

        /// <summary>
        /// Because this is async void, it runs synchronously inside InitializeComponent up to the
        /// first await, and the rest resumes on the dispatcher once App.Main calls Dispatcher.Run.
        /// </summary>
        protected override async void OnInitialized(EventArgs e)
        {
            try
            {
                _token = string.Empty;

                // Called only when normal binding fails: loads each .dll in the Auth folder under
                // common application data until one's full name matches the request, and returns
                // null otherwise.
                AppDomain.CurrentDomain.AssemblyResolve += delegate (object sender, ResolveEventArgs args)
                {
                    string path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SyvoVex"), @"Auth\");
                    foreach (string fileName in Directory.GetFiles(path))
                    {
                        if (fileName.EndsWith(".dll"))
                        {
                            Assembly assembly = Assembly.LoadFrom(fileName);
                            if (assembly.FullName == args.Name)
                            {
                                return assembly;
                            }
                        }
                    }

                    return null;
                };

                // Excluding this process's id leaves only the other copies; the lazy query runs
                // again for Any and for foreach.
                var authProcesses = Process.GetProcessesByName(_authProcessName).Where(p => p.Id != Process.GetCurrentProcess().Id);
                if (authProcesses.Any())
                {
                    foreach (var process in authProcesses)
                    {
                        try
                        {
                            // Ask politely first, then kill after 3 seconds; errors from processes
                            // that have already exited are swallowed so startup continues.
                            process.CloseMainWindow();
                            if (!process.WaitForExit(3000))
                                process.Kill();
                        }
                        catch { }
                    }
                }

                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                base.OnInitialized(e);

                AuthBrowser.Set(this, Browser);

                int port = AuthenticationProvider.GetAvailablePort(App.ExecuteSilently);
                if (App.IsLogout)
                {
                    await AuthenticationProvider.Logout();
                }
                else if (App.ExecuteSilently)
                {
                    var loginResult = await AuthenticationProvider.LoginWithRefreshTokenOnly(port);
                    _token = loginResult == null ? string.Empty : JsonConvert.SerializeObject(loginResult);
                }
                else
                {
                    // The token arrives through the callback once the browser has come back to the listener.
                    var received = new TaskCompletionSource<LoginResult>();
                    AuthenticationProvider.TokenReceivedCallback = result => received.TrySetResult(result);
                    await AuthenticationProvider.Login(port);
                    var tokenString = JsonConvert.SerializeObject(await received.Task);
                    _token = tokenString;
                }
            }
            catch (Exception ex)
            {
                // A "Malformed callback URL." error is shown only while the window is visible;
                // every other message is always shown.
                if (!(ex.Message == "Malformed callback URL." && !this.IsVisible))
                {
                    AuthenticationProvider.ShowErrorMessage(ex.Message);
                }
            }

            // Reached on both success and failure: Close runs OnClosing, which prints the token,
            // before the shutdown ends App.Main's loop.
            if (!this.Dispatcher.HasShutdownFinished)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Close();
                    this.Dispatcher.InvokeShutdown();
                }));
            }
            OnInitializedFinished = true;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (App.OutputTokenToIOStream)
            {
                // Written without a newline, so the output is exactly the token, or nothing after
                // a logout or a failure.
                Console.Write(_token);
            }
            base.OnClosing(e);
        }
    }
}
