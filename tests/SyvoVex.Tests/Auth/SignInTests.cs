/*
 * Runs AuthenticationProvider's browser sign-in and sign-out against a local HTTPS API, which each
 * test instance starts on a port the OS picks. The user's browser is an IWebBrowserHandler that
 * records each URL it is sent to and follows the redirects over HTTP. The constructor sets the
 * static browser and token-path hooks for that instance; Dispose stops the API and deletes the
 * temporary token folder. SignIn turns the provider's callback into an awaitable result, so a test
 * can tell a browser sign-in from one that used the stored refresh token by counting browser
 * visits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BraledorApi;
using Microsoft.AspNetCore.Builder;
using SyvoVex.Auth;
using SyvoVex.Auth.TokenService;
using SyvoVex.Services;
using Xunit;
using ZenvatroPlugin.Application.API.Abstract.Auth;
using ZenvatroPlugin.Application.API.Abstract.Services;
using ZenvatroPlugin.CommonComponents.AppControl;

namespace SyvoVex.Tests.Auth
{
    // The sign-in program's work under its window, against the sign-in stand-in over HTTPS (the run trusts the
    // development certificate, see .ci/run); the browser is played by Browser.
    public class SignInTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS choose a free port; Provider reads the chosen address back from
        /// _api.Urls.
        /// </summary>
        private readonly WebApplication _api = BraledorApiStandIn.Start("https://127.0.0.1:0");
        private readonly Browser _browser = new Browser();
        private readonly DirectoryInfo _tokenFolder = Directory.CreateTempSubdirectory();

        public SignInTests()
        {
            LoggerService.Init();
            // These are static, so they are set again for each test instance to point at this
            // instance's browser and temporary folder.
            WebBrowserServiceLocator.WebBrowserHandler = _browser;
            TokenServiceNet8.TokenPath = Path.Combine(_tokenFolder.FullName, "refresh-net80.token");
        }

        public void Dispose()
        {
            _api.DisposeAsync().AsTask().Wait();
            _tokenFolder.Delete(true);
        }

        [Fact]
        public async Task SignInInTheBrowserGivesTheUsersTokenAndKeepsTheRefreshToken()
        {
            var result = await SignIn();

            Assert.Equal("ann@example.com", result.Email);
            Assert.Single(_browser.Visited);
            Assert.True(new TokenServiceNet8().Exists());
        }

        [Fact]
        public async Task StoredRefreshTokenSignsInWithoutTheBrowser()
        {
            await SignIn();
            var result = await SignIn();

            Assert.Equal("ann@example.com", result.Email);
            Assert.Single(_browser.Visited);
        }

        [Fact]
        public async Task RefreshTokenTheServiceDoesNotKnowFallsBackToTheBrowser()
        {
            // A refresh token the API does not know must lead to exactly one browser visit rather
            // than a failed sign-in.
            new TokenServiceNet8().Save("unknown");

            Assert.Equal("ann@example.com", (await SignIn()).Email);
            Assert.Single(_browser.Visited);
        }

        [Fact]
        public async Task SignOutComesBackToTheLogoutListener()
        {
            Assert.True(await Provider().Logout());
            Assert.Contains("/logout?", Assert.Single(_browser.Visited));
        }

        private AuthenticationProvider Provider() => new AuthenticationProvider(new Settings(new Uri(_api.Urls.First()).Authority));

        private async Task<LoginResult> SignIn()
        {
            var provider = Provider();
            var received = new TaskCompletionSource<LoginResult>();
            // TrySetResult ignores a second callback. The 30-second wait makes a sign-in that
            // never calls back throw a TimeoutException instead of hanging the test.
            provider.TokenReceivedCallback = result => received.TrySetResult(result);
            await provider.Login(AuthenticationProvider.GetAvailablePort());
            return await received.Task.WaitAsync(TimeSpan.FromSeconds(30));
        }

        private sealed class Settings : IConfigurationManager
        {
            private readonly Dictionary<string, string> _settings;
            public Settings(string domain) => _settings = new Dictionary<string, string>
            {
                ["OvtDomain"] = domain, ["OvtClient"] = "syvovex-revit", ["OvtAudience"] = "https://127.0.0.1/",
                ["OvtLogoutCallbackUrl"] = $"http://localhost:{AuthenticationProvider.GetAvailablePort()}/",
            };
            /// <summary>
            /// Names that are not in the dictionary give an empty string rather than throwing.
            /// </summary>
            public string GetSetting(string name) => _settings.TryGetValue(name, out var value) ? value : string.Empty;
        }

        /// <summary>The user's browser: gives the email on the sign-in page and follows the redirects (to the local listener too).</summary>
        private sealed class Browser : IWebBrowserHandler
        {
            public List<string> Visited { get; } = new List<string>();

            public void NavigateToUrl(string url)
            {
                Visited.Add(url);
                // The hint is joined with '&', which requires the URL to carry a query string
                // already. Following the redirects runs on another task, so NavigateToUrl returns
                // at once.
                Task.Run(() => Follow(url + "&login_hint=ann%40example.com"));
            }

            private static async Task Follow(string url)
            {
                using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
                // Redirects are followed by hand until a response has no Location header, up to 20
                // requests in all. A request that fails is retried after 200 ms and uses up one of
                // the 20.
                for (var tries = 0; url != null && tries < 20; tries++)
                {
                    try { url = (await http.GetAsync(url)).Headers.Location?.ToString(); }
                    catch (HttpRequestException) { await Task.Delay(200); } // the listener is not up yet
                }
            }
        }
    }
}
