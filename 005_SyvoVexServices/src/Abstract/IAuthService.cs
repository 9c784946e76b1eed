/*
 * Declares an authentication contract: interactive or silent login, refresh-token login, logout,
 * and settable callbacks for received tokens and logout.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenvatroPlugin.Application.API.Abstract;
using ZenvatroPlugin.Application.API.Abstract.Auth;
using SyvoVex.Models;
using RestSharp;
using System;

namespace SyvoVex.Services.Abstract;

public interface IAuthService
{
    void StartLogin(bool executeSilently);
    LoginResult LoginWithRefreshToken();
    public bool Logout();
    public Action LogoutCallback { get; set; }
    public TokenReceivedCallback LoginCallback { get; set; }
}
