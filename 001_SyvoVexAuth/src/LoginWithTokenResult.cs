/*
 * Shape of the token endpoint's JSON as read by Newtonsoft.Json. The JsonProperty names map the
 * access_token, id_token, refresh_token and scope fields, and the attribute lets Newtonsoft fill
 * their internal setters.
 */
using IdentityModel.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace SyvoVex.Auth
{
    public class LoginWithTokenResult
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; internal set; }
        [JsonProperty("id_token")]
        public string IdentityToken { get; internal set; }
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; internal set; }
        /// <summary>
        /// Has no JSON mapping, and nothing in this class sets it.
        /// </summary>
        public virtual DateTimeOffset AccessTokenExpiration { get;  internal set; }
        [JsonProperty("scope")]
        public string Scope { get;  internal set; }
        /// <summary>
        /// Get-only and never assigned in this class, so it stays null.
        /// </summary>
        public TokenResponse TokenResponse { get; }
        /// <summary>
        /// Set only by code that builds error results, not by the JSON.
        /// </summary>
        public bool IsError { get;  internal set; }
        public bool IsExpiredResult { get; internal set; }
        /// <summary>
        /// Filled from the decoded id token after deserializing.
        /// </summary>
        public List<Claim> Claims { get; set; }
     
    }
}
