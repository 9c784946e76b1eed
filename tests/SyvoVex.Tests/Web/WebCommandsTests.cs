using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BraledorApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using SyvoVex.Commands.Web;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Cache;
using SyvoVex.Services.Wrappers;
using Xunit;
using ZenvatroPlugin.Application.API.Abstract.Auth;
using ZenvatroPlugin.Application.API.Abstract.Services;

namespace SyvoVex.Tests.Web
{
    /// <summary>
    /// The commands as Revit runs them, with the services Startup registers (here: the web-service stand-in, a
    /// sign-in that hands out a token, and a process wrapper recording what it is asked to open).
    /// </summary>
    public class WebCommandsTests : IDisposable
    {
        private const string WebApp = "http://web.example/";
        private readonly WebApplication _api = BraledorApiStandIn.Start("http://127.0.0.1:0");
        private readonly List<ProcessStartInfo> _opened = new List<ProcessStartInfo>();
        private readonly BraledorService _service;
        private readonly Document _doc = new Document();

        public WebCommandsTests()
        {
            LoggerService.Init();
            _service = new BraledorService(new BraledorRestClientNet8(), new SignedIn(), new Settings(_api.Urls.First() + "/"));
            var services = new ServiceCollection()
                .AddSingleton<IBraledorService>(_service)
                .AddSingleton<IConfigurationManager>(new Settings(_api.Urls.First() + "/"))
                .AddSingleton<IProcessWrapper>(new Recorder(_opened))
                .AddSingleton<IBraledorProjectsCache, BraledorProjectsCache>();
            var storage = typeof(BaseCommand).Assembly.GetType("SyvoVex.DependencyStorage");
            storage.GetProperty("ZenvatroPluginServiceProvider").SetValue(storage.GetProperty("Instance").GetValue(null), services.BuildServiceProvider());
            // What Startup does through ServiceManager.Init, whose folder the Windows registry names.
            typeof(ServiceManager).GetProperty(nameof(ServiceManager.RevitBuildVersion)).SetValue(null, "25.0.0.0");
            typeof(ServiceManager).GetField("_braledorService", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, _service);
        }

        public void Dispose() => _api.DisposeAsync().AsTask().Wait();

        private Result Run(IExternalCommand command)
        {
            string message = null;
            var data = new ExternalCommandData { Application = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(_doc) } };
            return command.Execute(data, ref message, new ElementSet());
        }

        [Fact]
        public void WebCommandOpensItsPageOfTheModelsLastProject()
        {
            LastProjectPersistanceSchema.Save(_doc, 7, "Tower", "ann@example.com", null);

            Assert.Equal(Result.Succeeded, Run(new TrackChangesCommand()));

            Assert.Equal(WebApp + "projects/7/track-changes", Assert.Single(_opened).FileName);
        }

        [Fact]
        public void WebButtonOpensTheLastProjectOnlyWhenTheUserCanReachIt()
        {
            _service.CreateProject();
            var id = _service.GetProjects().Single().Id;
            LastProjectPersistanceSchema.Save(_doc, id, "Tower", "ann@example.com", null);
            Run(new ProjectCommand());

            LastProjectPersistanceSchema.Save(_doc, id + 1, "Other", "bob@example.com", null);
            Run(new ProjectCommand());

            Assert.Equal(new[] { $"{WebApp}projects/{id}", WebApp }, _opened.Select(p => p.FileName));
        }

        [Fact]
        public void NewProjectSignsInAndCreatesAProjectOnTheWebService()
        {
            Assert.Equal(Result.Succeeded, Run(new CreateProjectCommand()));

            Assert.True(_service.IsSignedIn());
            Assert.Single(_service.GetProjects());
            Assert.Equal(WebApp + "projects", Assert.Single(_opened).FileName);
        }

        private sealed class Settings : IConfigurationManager
        {
            private readonly string _apiUrl;
            public Settings(string apiUrl) => _apiUrl = apiUrl;
            public string GetSetting(string name) => name == "BraledorApiUrl" ? _apiUrl : name == "BraledorUrl" ? WebApp : name == "TrackChangesPath" ? "track-changes" : string.Empty;
        }

        private sealed class Recorder : IProcessWrapper
        {
            private readonly List<ProcessStartInfo> _started;
            public Recorder(List<ProcessStartInfo> started) => _started = started;
            public void StartProcess(ProcessStartInfo processStartInfo) => _started.Add(processStartInfo);
        }

        private sealed class SignedIn : IAuthService
        {
            public Action LogoutCallback { get; set; }
            public TokenReceivedCallback LoginCallback { get; set; }
            public void StartLogin(bool executeSilently) { }
            public bool Logout() => true;
            public LoginResult LoginWithRefreshToken() => new LoginResult
            {
                AccessToken = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
                    claims: new[] { new Claim("email", "ann@example.com"), new Claim("http://sydero.com/claims/user_id", "42") },
                    notBefore: DateTime.UtcNow.AddHours(-1), expires: DateTime.UtcNow.AddHours(1)))
            };
        }
    }
}
