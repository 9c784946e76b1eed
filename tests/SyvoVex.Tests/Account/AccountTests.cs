/*
 * Signs a BraledorService in through FakeAuth, whose refresh-token login returns a JWT carrying
 * email and name claims, then builds the account view model over that service. The test checks the
 * header, message and initials the model takes from the token. It then runs the right-hand command
 * and checks that the command calls Logout on the auth service, leaves the service signed out with
 * no email, and disables itself.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Views.Models.Account;
using Xunit;
using ZenvatroPlugin.Application.API.Abstract.Auth;
using ZenvatroPlugin.Application.API.Abstract.Services;

namespace SyvoVex.Tests.Account
{
    public class AccountTests
    {
        [Fact]
        public void TheAccountWindowShowsTheSignedInUserAndSigningOutForgetsTheSignIn()
        {
            LoggerService.Init();
            var auth = new FakeAuth();
            var service = new BraledorService(new BraledorRestClientNet8(), auth, new Settings());
            service.LoginWithRefreshTokenOnly();

            var model = new AccountViewModel(service);
            Assert.Equal("Ann Lee", model.Header);
            Assert.Equal("ann@example.com", model.Message);
            Assert.Equal("AL", model.BraledorAccount.Initials);
            // The command can run only while the service is signed in: true here, and false after
            // it has run.
            Assert.True(model.RightButtonCommand.CanExecute(null));

            model.RightButtonCommand.Execute(null);

            Assert.True(auth.LoggedOut);
            Assert.False(service.IsSignedIn());
            Assert.Null(service.Email);
            Assert.False(model.RightButtonCommand.CanExecute(null));
        }

        private sealed class Settings : IConfigurationManager
        {
            /// <summary>
            /// Every setting name gets the same loopback URL on port 1.
            /// </summary>
            public string GetSetting(string name) => "http://127.0.0.1:1/";
        }

        private sealed class FakeAuth : IAuthService
        {
            public bool LoggedOut { get; private set; }
            public Action LogoutCallback { get; set; }
            public TokenReceivedCallback LoginCallback { get; set; }
            public void StartLogin(bool executeSilently) { }
            public bool Logout() => LoggedOut = true;

            /// <summary>
            /// The token is written without signing credentials and is valid from an hour before
            /// now to an hour after, so the model's header, message and initials can only come from
            /// its name and email claims.
            /// </summary>
            public LoginResult LoginWithRefreshToken() => new LoginResult
            {
                AccessToken = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
                    claims: new[] { new Claim("email", "ann@example.com"), new Claim("name", "Ann Lee") },
                    notBefore: DateTime.UtcNow.AddHours(-1), expires: DateTime.UtcNow.AddHours(1)))
            };
        }
    }
}
