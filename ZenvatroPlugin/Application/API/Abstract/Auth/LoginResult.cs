namespace ZenvatroPlugin.Application.API.Abstract.Auth;

/// <summary>Receives the result of a sign-in.</summary>
public delegate void TokenReceivedCallback(LoginResult result);

/// <summary>The tokens and user claims of a sign-in.</summary>
public class LoginResult
{
    public string AccessToken { get; set; }
    public string IdentityToken { get; set; }
    public string Email { get; set; }
    public string UserType { get; set; }
    public string Roles { get; set; }
    public string Name { get; set; }
}
