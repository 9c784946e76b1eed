/*
 * Runs the authorization-code-with-PKCE sign-in against the configured domain and also exchanges
 * refresh tokens there. LoginAsync generates the verifier, challenge, nonce and state, and stores
 * them by state in a static dictionary. It then opens the browser at the authorize URL and starts
 * an HttpServerListener on the redirect URI. The listener later calls HandleCodeResponseCallback,
 * which looks the parameters up by the returned state, posts the code and verifier to oauth/token
 * and hands the parsed result, with id token claims attached, to the LoginCallback given to the
 * constructor. RefreshTokenAsync returns its result directly instead, and both token calls share
 * one HttpClient released by Dispose.
 */
using IdentityModel.Client;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using ZenvatroPlugin.CommonComponents.AppControl;
using SyvoVex.Auth.Auth0External;
using SyvoVex.Services;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace SyvoVex.Auth
{
    /// <summary>
    /// Flow - Authorization Code, Pkce
    /// </summary>
    public class Auth0ExternalClient : IDisposable
    {
        private readonly Auth0ExternalClientOptions _options;
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Static, so every client instance shares it. Entries are keyed by the random state so the
        /// redirect handler can find the verifier that belongs to the code it receives. Add throws
        /// if the same state appears twice.
        /// </summary>
        private static Dictionary<string, Auth0FlowPKCERequestParams> _requestParamsHistory = new Dictionary<string, Auth0FlowPKCERequestParams>();
        private readonly LoginCallback _loginCallback;
        private IWebBrowserHandler _webBrowserHandler;
        public Auth0ExternalClient(Auth0ExternalClientOptions options, LoginCallback loginCallback)
        {
            _options = options;
            _httpClient = new HttpClient();
            _httpClient.BaseAddress = new Uri($"https://{_options.Domain}");
            _loginCallback = loginCallback;
        }
        #region Login
        /// <summary>
        /// Login Interactive with browser process
        /// </summary>
        public async Task LoginAsync(object extraParameters = null)
        {
            // Returns soon after starting the listener and does not wait for the user. The tokens
            // arrive later through the constructor's callback, which HandleCodeResponseCallback
            // calls from the listener's request thread.
            LoggerService.LogInfo($"{nameof(Auth0ExternalClient)}: Start login process.");
            _webBrowserHandler = WebBrowserServiceLocator.GetWebBrowserHandler();

            // The verifier stays local and is sent only in the token request. The browser sees
            // only its SHA-256 challenge.
            var codeVerifier = GenerateCodeVerification();
            var codeChallenge = GenerateCodeChallenge(codeVerifier);
            var nonce = GenerateNonceCode();
            var state = GenerateStateCode();
            var requestOptions = new Auth0FlowPKCERequestParams()
            {
                CodeChallenge = codeChallenge,
                CodeVerify = codeVerifier,
                NOnce = nonce,
                State = state,
            };

            // Stored before the browser and listener start, so the state is already known when the
            // redirect arrives.
            _requestParamsHistory.Add(state, requestOptions);

            var url = BuildLoginUrl(_options, requestOptions);
            _webBrowserHandler.NavigateToUrl(url);
            LoggerService.LogInfo("Run browser process");
            LoggerService.LogInfo(url);

            var listener = new HttpServerListener(HandleCodeResponseCallback);
            LoggerService.LogInfo($"Start listener. Url: {_options.RedirectUri}, State: {state}");
            // The listener prefix must equal the redirect_uri sent in the authorize URL, since the
            // browser is sent back there with code and state in the query string.
            listener.StartListener(_options.RedirectUri, state);

            await Task.Delay(100).ConfigureAwait(false);
        }
      

        /// <summary>
        /// async void, so exceptions cannot reach the listener. Every failure below ends in the
        /// catch, which only logs and does not call the login callback.
        /// </summary>
        private async void HandleCodeResponseCallback(Auth0GetCodeResponse getCodeResponse)
        {
            LoggerService.LogInfo("Authorisation code received.");
            try
            {
                // An unknown or missing state throws KeyNotFoundException here, which also ends in
                // that catch.
                var requestParams = _requestParamsHistory[getCodeResponse.State];

                var request = GetTokenRequest(getCodeResponse.Code, requestParams.CodeVerify);
 
                var response = await _httpClient.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false);
                var getTokenResult = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                // The body is parsed before the status check. On an error status the body is read
                // again and logged, and the callback gets a bare IsError result instead.
                var loginResult = JsonConvert.DeserializeObject<LoginWithTokenResult>(getTokenResult);

                if (!response.IsSuccessStatusCode)
                {
                    var responseMessage = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    LoggerService.LogInfo($"Get token error. Status code: {response.StatusCode}");
                    LoggerService.LogInfo($"Get token error. Message: {responseMessage}");
                    _loginCallback(new LoginWithTokenResult() { IsError = true });
                    return;
                }
                LoggerService.LogInfo("Get token response received.");

                var handler = new JwtSecurityTokenHandler();
                // ReadJwtToken decodes the id token without a signing key. Its payload claims are
                // copied onto the result so that email, name and roles can be read from it later.
                JwtSecurityToken decodedToken = handler.ReadJwtToken(loginResult.IdentityToken);
                var claims = decodedToken.Claims.ToList();
                loginResult.Claims = claims;

                LoggerService.LogInfo("Token received.");

                _loginCallback(loginResult);
            }
            catch (Exception ex)
            {
                LoggerService.LogInfo("HandleCodeResponseCallback failed.");
                LoggerService.LogException(ex);
            }
           
        }

        #endregion

        #region Refresh Token

        /// <summary>
        /// Login With Refresh Token
        /// </summary>
        public async Task<LoginWithTokenResult> RefreshTokenAsync(string refreshToken)
        {
            // Sends the stored refresh token and returns the result directly, with no browser or
            // listener involved.
            var request = GetRefreshTokenRequest(refreshToken);
            var response = await _httpClient.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false);
            var refreshResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
            var loginResult = JsonConvert.DeserializeObject<LoginWithTokenResult>(refreshResponse);

            // Success is judged by the body, not the status. For example, an error body such as
            // {"error":"invalid_grant"} deserializes with a null AccessToken and becomes a bare
            // IsError result here.
            if (loginResult == null || (loginResult != null && loginResult.AccessToken == null))
            {
                loginResult = new LoginWithTokenResult() { IsError = true };
            }
            else
            {
                var handler = new JwtSecurityTokenHandler();
                // An exception from decoding, for example when the response has an access token
                // but no id token, propagates to the caller.
                JwtSecurityToken decodedToken = handler.ReadJwtToken(loginResult.IdentityToken);
                var claims = decodedToken.Claims.ToList();
                loginResult.Claims = claims;
            }
            return loginResult;

        }
        #endregion
        #region Shared Methods

        private string BuildLoginUrl(Auth0ExternalClientOptions options, Auth0FlowPKCERequestParams requestOptions)
        {
            var qParams = new Dictionary<string, string>
            {
                { "response_type",  "code"},
                { "nonce", requestOptions.NOnce},
                { "state", requestOptions.State},
                { "code_challenge", requestOptions.CodeChallenge},
                { "code_challenge_method", "S256"},
                { "client_id", options.ClientId},
                { "redirect_uri", options.RedirectUri},
                { "audience", options.Audience},
                { "scope", options.Scope},
                { "auth0Client","eyJuYW1lIjoib2lkYy1uZXQiLCJ2ZXJzaW9uIjoiMy4yLjAiLCJlbnYiOnsicGxhdGZvcm0iOiJ3cGYifX0%3D"}
            };

            UriBuilder builder = new UriBuilder($"https://{options.Domain}")
            {
                Path = "authorize"
            };

            var loginAuth0UrlWithParameters = builder.Uri?.ToString() + "?" + UrlHelper.BuildQueryString(qParams);
            return loginAuth0UrlWithParameters;
        }
        /// <summary>
        /// 32 random bytes encode to a 43-character base64url string with no padding, which is the
        /// shortest verifier length PKCE accepts.
        /// </summary>
        private string GenerateCodeVerification()
        {
            var numberOfBytes = 32;
            var randomBytes = new byte[numberOfBytes];
            using (var rng = new RNGCryptoServiceProvider())
                rng.GetBytes(randomBytes, 0, numberOfBytes);
            var encoded = Base64UrlEncoder.Encode(randomBytes);
            return encoded;
        }

        private string GenerateNonceCode()
        {
            // 22 bytes encode to 30 base64url characters: the first 21 bytes give 28 and the last
            // byte gives 2 more.
            var numberOfBytes = 22;
            var randomBytes = new byte[numberOfBytes];
            using (var rng = new RNGCryptoServiceProvider())
                rng.GetBytes(randomBytes, 0, numberOfBytes);
            
            var encoded = Base64UrlEncoder.Encode(randomBytes);
            return encoded;
        }

        private string GenerateStateCode()
        {
            var numberOfBytes = 22;
            var randomBytes = new byte[numberOfBytes];
            using (var rng = new RNGCryptoServiceProvider())
                rng.GetBytes(randomBytes, 0, numberOfBytes);
            
            // As in GenerateNonceCode, 22 bytes encode to 30 characters. Substring keeps the first
            // 22 of them as the state.
            var encoded = Base64UrlEncoder.Encode(randomBytes).Substring(0, 22); ;
            return encoded;
        }
        /// <summary>
        /// The challenge is base64url(SHA-256(ASCII bytes of the verifier)), which is 43 characters
        /// for the 32-byte hash. The server repeats this on the code_verifier from GetTokenRequest
        /// and must get the same string. ASCII is enough because base64url output uses only ASCII
        /// characters.
        /// </summary>
        private string GenerateCodeChallenge(string codeVerifier)
        {
            string codeChallenge = string.Empty;
            using (var sha = SHA256.Create())
            {
                byte[] ascii = Encoding.ASCII.GetBytes(codeVerifier);
                var hashed = sha.ComputeHash(ascii);
                codeChallenge =  Base64UrlEncoder.Encode(hashed);
            }

            return codeChallenge;
        }
        /// <summary>
        /// Builds the authorization-code exchange. The redirect_uri must match the one in the
        /// authorize URL, and the code_verifier is the value stored under the returned state.
        /// </summary>
        private HttpRequestMessage GetTokenRequest(string code, string codeVerifier)
        {
            var relativUri = "oauth/token";
            var request = new HttpRequestMessage(HttpMethod.Post, relativUri);

            var request_data = new List<KeyValuePair<string, string>>();
     
            request_data.Add(new KeyValuePair<string, string>("grant_type", "authorization_code"));
            request_data.Add(new KeyValuePair<string, string>("redirect_uri", _options.RedirectUri));
            request_data.Add(new KeyValuePair<string, string>("client_id", _options.ClientId));
            request_data.Add(new KeyValuePair<string, string>("code", code));
            request_data.Add(new KeyValuePair<string, string>("code_verifier", codeVerifier));

            request.Content = new FormUrlEncodedContent(request_data); ;
            return request;
        }

        /// <summary>
        /// Form-encoded refresh grant carrying the configured scope. The relative URI resolves
        /// against the client's base address, as in GetTokenRequest.
        /// </summary>
        private HttpRequestMessage GetRefreshTokenRequest(string refresh_token)
        {
            var relativUri = "oauth/token";
            var request = new HttpRequestMessage(HttpMethod.Post, relativUri);

            var request_data = new List<KeyValuePair<string, string>>();

            request_data.Add(new KeyValuePair<string, string>("grant_type", "refresh_token"));
            request_data.Add(new KeyValuePair<string, string>("client_id", _options.ClientId));
            request_data.Add(new KeyValuePair<string, string>("refresh_token", refresh_token));
            request_data.Add(new KeyValuePair<string, string>("scope", _options.Scope));
         
            request.Content = new FormUrlEncodedContent(request_data); ;

            return request;
        }
        #endregion
        #region IDisposable Members
        /// <summary>
        /// Disposes the shared HttpClient, so any later token call on this instance throws
        /// ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            _httpClient.Dispose();
        }

        #endregion
    }
}
