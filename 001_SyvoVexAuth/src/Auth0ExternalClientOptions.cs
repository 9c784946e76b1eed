/*
 * Settings read by Auth0ExternalClient: Domain sets the host for every request, and ClientId,
 * RedirectUri, Scope and Audience fill the authorize and token parameters.
 */
namespace SyvoVex.Auth
{
    public class Auth0ExternalClientOptions
    {
        public string ClientId { get; set; }
        public string Domain { get; set; }
        public string PostLogoutRedirectUri { get; set; }
        public string RedirectUri { get; set; }
        public string Scope { get; set; }
        public string Audience { get; set; }
    }
}
