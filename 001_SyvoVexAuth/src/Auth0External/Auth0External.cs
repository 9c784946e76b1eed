using System;
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Auth.Auth0External
{
    /// <summary>Receives the tokens of a sign-in (IsError when it failed).</summary>
    public delegate void LoginCallback(LoginWithTokenResult loginWithTokenResult);

    /// <summary>Receives the authorization code caught by the local listener.</summary>
    public delegate void CodeResponseCallback(Auth0GetCodeResponse getCodeResponse);

    /// <summary>The code and state the sign-in service redirected to the local listener with.</summary>
    public class Auth0GetCodeResponse
    {
        public string Code { get; set; }
        public string State { get; set; }
    }

    /// <summary>The PKCE values of one authorization request, kept under its state until the code comes back.</summary>
    public class Auth0FlowPKCERequestParams
    {
        public string CodeChallenge { get; set; }
        public string CodeVerify { get; set; }
        public string NOnce { get; set; }
        public string State { get; set; }
    }

    public static class UrlHelper
    {
        public static string BuildQueryString(Dictionary<string, string> parameters) =>
            string.Join("&", parameters.Select(p => $"{Uri.EscapeDataString(p.Key)}={Uri.EscapeDataString(p.Value ?? string.Empty)}"));
    }
}
