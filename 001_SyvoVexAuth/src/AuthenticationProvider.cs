/*
 * Drives sign-in and sign-out on top of Auth0ExternalClient. Login first tries the stored refresh
 * token and falls back to the browser flow. Each successful path ends in Persist, which saves the
 * refresh token through the token service and turns the id token claims into a LoginResult. That
 * result goes to TokenReceivedCallback, or is returned by LoginWithRefreshTokenOnly. The browser
 * flow completes later through LoginCallback, so the Login task finishing does not mean a token
 * was received. Logout opens the logout page and, for a localhost callback URL, blocks until the
 * browser returns there, while the static helpers pick a free local port for the redirect
 * listener.
 */
using IdentityModel.Client;
using Newtonsoft.Json;
using ZenvatroPlugin.Application.API.Abstract.Auth;
using ZenvatroPlugin.Application.API.Abstract.Services;
using ZenvatroPlugin.CommonComponents.AppControl;
using SyvoVex.Services;
using SyvoVex.Auth.Auth0External;
using SyvoVex.Auth.TokenService;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading.Tasks;


namespace SyvoVex.Auth
{
    public class AuthenticationProvider 
    {
        private TokenReceivedCallback _tokenReceivedCallback;
        private readonly IConfigurationManager _configuration;
        private readonly ITokenService _tokenService;
        private bool _waitForLogout = false;
        private Auth0ExternalClient _client;
        /// <summary>
        /// GetAvailablePort tries these in this order. The port it picks becomes the localhost
        /// redirect URI passed to Login.
        /// </summary>
        public static readonly int[] SupportedPorts = new[] { 43444, 37480, 31444, 30444, 4444 };
        /// <summary>
        /// If set to 'true' no modal windows are shown.
        /// </summary>
        public static bool SilentMode
        {
            // Always false, so ShowErrorMessage always shows its message box.
            get
            {
                return false;
            }
        }
        public string LogoutReturnTo => _configuration.GetSetting("OvtLogoutUrlReturnTo");


        public AuthenticationProvider(IConfigurationManager configuration)
        {
            _configuration = configuration;
            _tokenService =new TokenServiceNet8();
            // Each construction starts a new log file.
            LoggerService.Init();
        }

        #region IAuthenticationProvider


        public TokenReceivedCallback TokenReceivedCallback
        {
            get
            {
                return _tokenReceivedCallback;
            }
            set
            {
                _tokenReceivedCallback = value;
            }
        }


        /// <summary>
        /// The port must be free and matches the listener prefix through the redirect URI. The
        /// offline_access scope asks the server for the refresh token that Persist stores.
        /// </summary>
        public async Task Login(int port)
        {

            LoggerService.LogInfo($"{nameof(AuthenticationProvider)}: Login process start.");
            LoggerService.LogInfo($"Port: {port}");

            _client = new Auth0ExternalClient(
                    new Auth0ExternalClientOptions()
                    {
                        Domain = _configuration.GetSetting("OvtDomain"),
                        ClientId = _configuration.GetSetting("OvtClient"),
                        Audience = _configuration.GetSetting("OvtAudience"),
                        RedirectUri = $"http://localhost:{port}/",
                        Scope = "openid email profile roles offline_access read:sectornumber read:userinfo",
                    },
                    new LoginCallback(LoginCallback)
                    );

            LoggerService.LogInfo($"{nameof(AuthenticationProvider)}: Client created.");
            LoggerService.LogInfo($"{nameof(AuthenticationProvider)}: TokenService.Exists result - {_tokenService.Exists()}");
            
            // A stored refresh token is tried first. If the refresh comes back as an error, the
            // browser flow starts; otherwise the result goes through the same LoginCallback a
            // browser login uses.
            if (_tokenService.Exists())
            {
                var loginResult = await LoginWithRefreshToken().ConfigureAwait(false);
                if (loginResult.IsError)
                {
                    await LoginWithCredentials().ConfigureAwait(false);
                }
                else
                {
                    LoginCallback(loginResult);
                }
            }
            else
            {
                await LoginWithCredentials().ConfigureAwait(false);
            }


        }

        /// <summary>
        /// async void, called by the client's redirect handler and by Login. An IsError result has
        /// no access token, so Persist fails to parse it, starts a new browser login and returns
        /// null, and no callback is raised for it. Any other exception, such as a missing email
        /// claim, calls TokenReceivedCallback with null.
        /// </summary>
        private async void LoginCallback(LoginWithTokenResult loginWithTokenResult)
        {
            try
            {
                LoggerService.LogInfo($"{nameof(LoginCallback)}: Login callback start.");
                LoginResult result = await Persist(loginWithTokenResult.AccessToken, loginWithTokenResult.IdentityToken, loginWithTokenResult.RefreshToken, loginWithTokenResult.Claims).ConfigureAwait(continueOnCapturedContext: false);
                if (result != null)
                    _tokenReceivedCallback(result);
            }
            catch (System.Exception ex)
            {
                LoggerService.LogInfo($"{nameof(LoginCallback)}: {ex.Message}");
                _tokenReceivedCallback?.Invoke(null);
            }
        }
        /// <summary>
        /// Builds the client the same way as Login but does not start the browser flow itself.
        /// Returns null when no refresh token is stored or the refresh fails, and the persisted
        /// LoginResult otherwise.
        /// </summary>
        public async Task<LoginResult> LoginWithRefreshTokenOnly(int port)
        {
            LoggerService.LogInfo($"{nameof(AuthenticationProvider)}: LoginWithRefreshTokenOnly start.");

            _client = new Auth0ExternalClient(
                    new Auth0ExternalClientOptions()
                    {
                        Domain = _configuration.GetSetting("OvtDomain"),
                        ClientId = _configuration.GetSetting("OvtClient"),
                        Audience = _configuration.GetSetting("OvtAudience"),
                        RedirectUri = $"http://localhost:{port}/",
                        Scope = "openid email profile roles offline_access read:sectornumber read:userinfo",
                    },
                    new LoginCallback(LoginCallback)
                    );

            if (_tokenService.Exists())
            {
                return await LoginWithRefreshTokenOnly().ConfigureAwait(false);
            }

            return null;
        }

        private void LoginWithRefreshTokenCallback(LoginWithTokenResult loginResult)
        {
            var ss = loginResult;
        }


        public async Task<bool> Logout()
        {
            // Returns false at once while a previous logout is still waiting for its callback.
            if (_waitForLogout)
            {
                return false;
            }
            var authDomain = _configuration.GetSetting("OvtDomain");

            var qParams = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("client_id", _configuration.GetSetting("OvtClient")),
                new KeyValuePair<string, string>("returnTo", _configuration.GetSetting("OvtLogoutCallbackUrl")+ "logout" ),
            };
            var uri = $"https://{authDomain}/logout";
            var request = new RequestUrl(uri);
            var url = request.Create(new Parameters(qParams));
            CommonHelper.NavigateByUrl(url);
     
            await Task.Delay(100);
            var logoutCallbackUrl = _configuration.GetSetting("OvtLogoutCallbackUrl");
      
            // Only a localhost callback can be received here. For any other URL nothing waits and
            // the result is false.
            if (IsLocalhostCallbackUrl(logoutCallbackUrl))
            {
                _waitForLogout = true;
                try
                {
                    var listener = new HttpServerListener((Auth0GetCodeResponse obj) => { return; });
                    // StartLogoutListener blocks the calling thread until the browser requests the
                    // callback URL, so Logout completes only after that.
                    var logoutResult =  listener.StartLogoutListener(logoutCallbackUrl, _configuration.GetSetting("OvtLogoutUrlReturnTo"));
                    _waitForLogout = false;
                    return await Task.FromResult(logoutResult);
                }
                finally
                {
                    // Clears the flag even if the listener throws, so a failed logout does not
                    // turn later ones away.
                    _waitForLogout = false;
                }
            }
              
            _waitForLogout = false;
            return await Task.FromResult(false);
        }

        #endregion

        public static void ShowErrorMessage(string errorMessage)
        {
            if (SilentMode)
                return;

            System.Windows.MessageBox.Show($"Can not perform the login. {errorMessage}");
        }

        #region Login With Refresh Token
        /// <summary>
        /// Loads the saved refresh token and exchanges it. An empty or missing token is only
        /// logged, and the server's answer decides the result.
        /// </summary>
        private async Task<LoginWithTokenResult> LoginWithRefreshToken()
        {
            var  tokenResponse = _tokenService.Load();
            LoggerService.LogInfo($"{nameof(LoginWithRefreshToken)}: TokenService.{nameof(_tokenService.Load)} result - {!string.IsNullOrEmpty(tokenResponse)}");
           
            var loginResult = await _client.RefreshTokenAsync(tokenResponse).ConfigureAwait(false);
            return loginResult;
        }
        /// <summary>
        /// On success, the stored refresh token, not one from the response, is passed to Persist
        /// and so is saved again.
        /// </summary>
        private async Task<LoginResult> LoginWithRefreshTokenOnly()
        {
            var tokenResponse = _tokenService.Load();  
            LoggerService.LogInfo($"{nameof(LoginWithRefreshTokenOnly)}: TokenService.{nameof(_tokenService.Load)} result - {!string.IsNullOrEmpty(tokenResponse)}");
            var loginResult = await _client.RefreshTokenAsync(tokenResponse).ConfigureAwait(false);
            if (loginResult.IsError)
            {
                return null;
            }
            else
            {
                JwtSecurityToken decodedToken = new JwtSecurityToken(loginResult.IdentityToken);
                var claims = decodedToken.Claims.ToList();

                return await Persist(loginResult.AccessToken, loginResult.IdentityToken, tokenResponse, claims).ConfigureAwait(false);
            }
        }

        private async Task LoginWithCredentials()
        {
            LoggerService.LogInfo($"{nameof(LoginWithCredentials)} start.");
            // Starts the browser flow. The tokens arrive later through LoginCallback.
            await _client.LoginAsync(new Dictionary<string, string>() { { "audience", _configuration.GetSetting("OvtAudience") } }).ConfigureAwait(false);
        }

        /// <summary>
        /// The access token is parsed only to check that it is a well-formed JWT. If parsing
        /// throws, the browser flow restarts and null is returned, which the callers treat as no
        /// result.
        /// </summary>
        private async Task<LoginResult> Persist(string accessToken, string identityToken, string refreshToken, List<Claim> claims)
        {

            try
            {
                JwtSecurityToken decodedToken = new JwtSecurityToken(accessToken);
            }
            catch (System.Exception ex)
            {
                LoggerService.LogInfo($"{nameof(Persist)}: Error during parsing Access Token.");
                LoggerService.LogInfo(ex.Message);
                await LoginWithCredentials().ConfigureAwait(false);
                return null;
            }
            LoggerService.LogInfo($"{nameof(Persist)}: Refresh token {!string.IsNullOrEmpty(refreshToken)}");

            // The refresh token is saved before the claims are read, so it is kept even if
            // building the result below throws.
            _tokenService.Save(refreshToken);
         
            LoggerService.LogInfo($"{nameof(Persist)}: Refresh token saved.");
            var loginResult = new LoginResult()
            {
                AccessToken = accessToken,
                IdentityToken = identityToken,
                Email = claims.First(c => c.Type == "email").Value,
                UserType = claims.FirstOrDefault(c => c.Type == "http://sydero.com/claims/user_type")?.Value,
                Roles = claims.FirstOrDefault(c => c.Type == "http://sydero.com/claims/roles")?.Value,
                Name = claims.FirstOrDefault(c => c.Type == "name")?.Value,
            };
            return loginResult;
        }
        #endregion

        #region Shared Methods

        /// <summary>
        /// Returns the first port in SupportedPorts that binds on every localhost address. Returns
        /// -1 when none does, and shows a message box unless executeSilently is true.
        /// </summary>
        public static int GetAvailablePort(bool executeSilently)
        {
            foreach (var port in SupportedPorts)
            {
                if (IsPortAvailable(port))
                    return port;
            }
            if (!executeSilently)
                ShowErrorMessage("All ports are busy.");
            return -1;
        }

        public static int GetAvailablePort()
        {
            return GetAvailablePort(false);
        }

        private static bool IsPortAvailable(int port)
        {
            bool isAvailable = true;
            TcpListener tcpListener = null;

            try
            {
                // Every address localhost resolves to, such as the IPv4 and IPv6 loopback, must
                // accept a bind. A single SocketException marks the port busy.
                foreach (var ipAddress in System.Net.Dns.GetHostEntry("localhost").AddressList)
                {
                    tcpListener = new TcpListener(ipAddress, port);
                    tcpListener.Start();
                    tcpListener.Stop();
                }
            }
            catch (SocketException)
            {
                isAvailable = false;
            }
            finally
            {
                tcpListener?.Stop();
            }
            return isAvailable;
        }
        private static bool IsLocalhostCallbackUrl(string url)
        {
            return url.Contains("http://localhost");
        }
        #endregion
    }


    internal static class CommonHelper
    {
        /// <summary>
        /// Navigate by url (using external browser)
        /// </summary>
        public static void NavigateByUrl(string url)
        {

            // Uses whatever handler WebBrowserServiceLocator returns at the moment of the call.
            WebBrowserServiceLocator.GetWebBrowserHandler().NavigateToUrl(url);
        }
    }

}
