/*
 * Serves as the browser for the OIDC client by showing the shared window, sending its embedded
 * browser to the start URL, and catching the navigation to the end URL. A ManualResetEvent lets
 * the call wait. Either that navigation or the window closing signals it. The caught URL then
 * becomes the result. AuthBrowser.Set must run before InvokeAsync, since every step reads its
 * Window and Browser.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using IdentityModel.OidcClient.Browser;

namespace SyvoVex.Auth
{
    internal class SystemWebBrowser : IBrowser
    {
        public async Task<BrowserResult> InvokeAsync(BrowserOptions options)
        {
            // Stays empty if the window closes before the end URL is reached, and that gives an
            // HttpError result.
            string responseValue = string.Empty; 
            ManualResetEvent manualResetEvent = new ManualResetEvent(false);
            AuthBrowser.Window.Dispatcher.Invoke(delegate
            {
                AuthBrowser.Window.Visibility = Visibility.Visible;
                AuthBrowser.Window.Closed += delegate
                {
                    manualResetEvent?.Set();
                };
                // The logout return address must match at the start of the URI. Any other end URL
                // may match anywhere in it, through Contains.
                if (options.EndUrl == AuthWindow.AuthenticationProvider.LogoutReturnTo)
                {
                    AuthBrowser.Browser.Navigating += delegate(object? _, System.Windows.Navigation.NavigatingCancelEventArgs args)
                    {
                        if (args.Uri.OriginalString.StartsWith(options.EndUrl))
                        {
                            // Cancelling stops the embedded browser from loading the callback
                            // address. The full URI is returned to the client instead.
                            args.Cancel = true;
                            AuthBrowser.Window.Dispatcher.Invoke(delegate
                            {
                                AuthBrowser.Window.Visibility = Visibility.Collapsed;
                            });
                            responseValue = args.Uri.ToString();
                            manualResetEvent?.Set();
                        }
                    };
                }
                else
                {
                    AuthBrowser.Browser.Navigating += delegate(object? _, System.Windows.Navigation.NavigatingCancelEventArgs args)
                    {
                        if (args.Uri.OriginalString.Contains(options.EndUrl))
                        {
                            args.Cancel = true;
                            AuthBrowser.Window.Dispatcher.Invoke(delegate
                            {
                                AuthBrowser.Window.Visibility = Visibility.Collapsed;
                            });
                            responseValue = args.Uri.ToString();
                            manualResetEvent?.Set();
                        }
                    };
                }
                AuthBrowser.Browser.Navigate(options.StartUrl);
            });
            // The wait runs on a pool thread, which leaves the dispatcher free to raise the
            // navigation events that signal the event.
            await Task.Run(delegate
            {
                manualResetEvent.WaitOne();
                AuthBrowser.Window.Dispatcher.Invoke(delegate
                {
                    // The event is disposed and cleared on the UI thread, where the handlers run,
                    // so their null-conditional Set calls skip it afterwards.
                    manualResetEvent.Dispose();
                    manualResetEvent = null;
                });
            });
            BrowserResult result = new BrowserResult {
                ResultType = string.IsNullOrEmpty(responseValue) ? BrowserResultType.HttpError : BrowserResultType.Success,
                Response = responseValue
            };
            return result;
        }

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, 
                                                     CancellationToken cancellationToken = new CancellationToken())
        {
            return await InvokeAsync(options);
        }
    }
}
