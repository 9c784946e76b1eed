/*
 * Runs add-in commands end to end through IExternalCommand.Execute. The service provider and the
 * ServiceManager statics are set by reflection to a BraledorService bound to a local API, a
 * sign-in that returns a valid token, and a process wrapper that records what it is asked to open.
 * The web-page tests store a last project on the document and check which URL is opened. The
 * window tests let each command run until WPF window creation fails, then read that failure from
 * the API's metrics endpoint. The project-step tests drive the Retrieve and Advanced Retrieve view
 * models through reflection. The provider and statics are process-wide, so each test's constructor
 * overwrites what the previous test set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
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
using SyvoVex.Views.AdvRetrieve;
using SyvoVex.Views.Import;
using SyvoVex.Views.Models;
using SyvoVex.Views.Models.AdvRetrieve;
using SyvoVex.Views.Models.Import;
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
        /// <summary>
        /// The web base address that Settings returns for BraledorUrl; every opened URL is compared
        /// against it.
        /// </summary>
        private const string WebApp = "http://web.example/";
        private readonly WebApplication _api = BraledorApiStandIn.Start("http://127.0.0.1:0");
        private readonly List<ProcessStartInfo> _opened = new List<ProcessStartInfo>();
        private readonly BraledorService _service;
        private readonly Document _doc = new Document();

        public WebCommandsTests()
        {
            LoggerService.Init();
            // The service and the registered settings point at the same local API address.
            _service = new BraledorService(new BraledorRestClientNet8(), new SignedIn(), new Settings(_api.Urls.First() + "/"));
            var services = new ServiceCollection()
                .AddSingleton<IBraledorService>(_service)
                .AddSingleton<IConfigurationManager>(new Settings(_api.Urls.First() + "/"))
                .AddSingleton<IProcessWrapper>(new Recorder(_opened))
                .AddSingleton<IBraledorProjectsCache, BraledorProjectsCache>();
            // DependencyStorage is found by name and its Instance's provider is replaced, so
            // commands that resolve services get these registrations.
            var storage = typeof(BaseCommand).Assembly.GetType("SyvoVex.DependencyStorage");
            storage.GetProperty("ZenvatroPluginServiceProvider").SetValue(storage.GetProperty("Instance").GetValue(null), services.BuildServiceProvider());
            // What Startup does through ServiceManager.Init, whose folder the Windows registry names.
            typeof(ServiceManager).GetProperty(nameof(ServiceManager.RevitBuildVersion)).SetValue(null, "25.0.0.0");
            // The private static field is set directly so that code going through ServiceManager
            // uses this test's service.
            typeof(ServiceManager).GetField("_braledorService", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, _service);
        }

        public void Dispose() => _api.DisposeAsync().AsTask().Wait();

        /// <summary>
        /// Each run wraps the shared document in a fresh UIApplication and makes the optional view
        /// the active view; the message and element set start empty.
        /// </summary>
        private Result Run(IExternalCommand command, View activeView = null)
        {
            string message = null;
            var data = new ExternalCommandData { Application = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(_doc) { ActiveView = activeView } } };
            return command.Execute(data, ref message, new ElementSet());
        }

        [Fact]
        public void WebCommandOpensItsPageOfTheModelsLastProject()
        {
            // Project 7 is stored as the model's last project, so the command builds its URL from
            // the web base, projects/7 and TrackChangesPath.
            LastProjectPersistanceSchema.Save(_doc, 7, "Tower", "ann@example.com", null);

            Assert.Equal(Result.Succeeded, Run(new TrackChangesCommand()));

            // Exactly one start request must be recorded, holding the base followed by
            // projects/7/track-changes.
            Assert.Equal(WebApp + "projects/7/track-changes", Assert.Single(_opened).FileName);
        }

        [Fact]
        public void WebButtonOpensTheLastProjectOnlyWhenTheUserCanReachIt()
        {
            // The signed-in user creates this project, so its id is reachable, while id + 1 names
            // a project that does not exist.
            _service.CreateProject();
            var id = _service.GetProjects().Single().Id;
            LastProjectPersistanceSchema.Save(_doc, id, "Tower", "ann@example.com", null);
            Run(new ProjectCommand());

            LastProjectPersistanceSchema.Save(_doc, id + 1, "Other", "bob@example.com", null);
            Run(new ProjectCommand());

            // A reachable project opens its own page; an unreachable one opens only the web base
            // address.
            Assert.Equal(new[] { $"{WebApp}projects/{id}", WebApp }, _opened.Select(p => p.FileName));
        }

        [Fact]
        public void NewProjectSignsInAndCreatesAProjectOnTheWebService()
        {
            // SignedIn hands out a valid token, so the command signs in with no window, creates a
            // project and opens the projects page.
            Assert.Equal(Result.Succeeded, Run(new CreateProjectCommand()));

            Assert.True(_service.IsSignedIn());
            Assert.Single(_service.GetProjects());
            Assert.Equal(WebApp + "projects", Assert.Single(_opened).FileName);
        }

        // WPF does not run here: a command that gets as far as its first window fails there, and reports that failure.
        [Theory]
        [InlineData(typeof(SendCommand))]
        [InlineData(typeof(RetrieveCommand))]
        [InlineData(typeof(AdvRetrieveCommand))]
        [InlineData(typeof(StaticScheduleCommand))]
        [InlineData(typeof(SyvoVex.Commands.RenumberDoorsCommand))]
        [InlineData(typeof(CheckSpellingCommand))]
        [InlineData(typeof(ExportScheduleCommand))]
        [InlineData(typeof(SyvoVex.Commands.ScheduleEditorCommand))]
        public void EachCommandRunsToItsWindow(Type command)
        {
            // A plan view and a door give commands that need an active view or door elements
            // something to work on before they reach their window.
            var plan = _doc.Add(new ViewPlan { Name = "Level 1" });
            _doc.Add(new FamilyInstance { Category = Category.GetCategory(_doc, BuiltInCategory.OST_Doors) });

            // ThrowsAny accepts whatever exception creating the window raises, regardless of its
            // exact type.
            Assert.ThrowsAny<Exception>(() => Run((IExternalCommand)Activator.CreateInstance(command), plan));

            // The test passes only if a reported failure mentions System.Windows.Window or user32,
            // which shows the command got as far as its window.
            var failures = new HttpClient().GetStringAsync(_api.Urls.First() + "/metrics").Result;
            // (RDR turns Windows' ghosting of windows off, through user32, just before its window.)
            Assert.Matches("System.Windows.Window|user32", failures);
        }

        /// <summary>The Retrieve and Advanced Retrieve windows, signed in, over one shared project and one that is not shared.</summary>
        private (ImportWindowViewModel, AdvRetrieveWindowViewModel) ProjectSteps()
        {
            // A phase and a phase filter are added to the document before either view model is
            // built.
            _doc.Add(new Phase { Name = "New Construction" });
            _doc.Add(new PhaseFilter { Name = "Show All" });
            // Signs in and creates one project as that user, then posts a second project straight
            // to the API, so the list holds one own project and one the user does not share.
            _service.LoginWithRefreshTokenOnly();
            _service.CreateProject();
            // EnsureSuccessStatusCode fails the setup at once if the API rejects the post.
            new HttpClient().PostAsJsonAsync(_api.Urls.First() + "/projects", new { Name = "Not shared" }).Result.EnsureSuccessStatusCode();
            var retrieve = new ImportWindowViewModel(new UIApplication(_doc.Application) { ActiveUIDocument = new UIDocument(_doc) },
                new RetrieveConfig(), _service, new BraledorProjectsCache(), new Settings(_api.Urls.First() + "/"), null, null);
            var advancedRetrieve = new AdvRetrieveWindowViewModel(new AdvRetrieveConfig(), _doc, _service, new Settings(_api.Urls.First() + "/"));
            return (retrieve, advancedRetrieve);
        }

        [Fact]
        public void OnlyTheUsersOwnProjectsCanBeChosenInTheProjectSteps()
        {
            var (retrieve, advancedRetrieve) = ProjectSteps();

            // Both windows go through the same steps. Readiness is read through delegates, so the
            // latest CanNext or NextCommand.CanExecute value is taken each time.
            foreach (var (step, canNext) in new (IStepViewModel, Func<bool>)[] { (retrieve.CurrentStep, () => retrieve.CanNext), (advancedRetrieve.CurrentStep, () => advancedRetrieve.NextCommand.CanExecute(null)) })
            {
                // The step loads the projects in the background; the user picks one from its list.
                IEnumerable<ProjectModel> Projects() => (IEnumerable<ProjectModel>)step.GetType().GetProperty("Projects").GetValue(step);
                // Waits up to five seconds for both projects to load; if they never arrive, the
                // Single calls below fail.
                SpinWait.SpinUntil(() => Projects()?.Count() == 2, 5000);
                var chosen = step.GetType().GetProperty("CurrentProject");
                chosen.SetValue(step, Projects().Single(p => p.Name != "Not shared"));
                Assert.True(canNext());
                // Choosing the project the user does not share must disable Next.
                chosen.SetValue(step, Projects().Single(p => p.Name == "Not shared"));
                Assert.False(canNext());
            }
        }

        [Fact]
        public void TheProjectFilterHoldsWhenTheProjectListIsRefreshed()
        {
            var (retrieve, advancedRetrieve) = ProjectSteps();

            foreach (var step in new IStepViewModel[] { retrieve.CurrentStep, advancedRetrieve.CurrentStep })
            {
                object Get(string name) => step.GetType().GetProperty(name).GetValue(step);
                // The user types in the search box, then refreshes the list.
                step.GetType().GetProperty("Filter").SetValue(step, "Shared");
                SpinWait.SpinUntil(() => (Get("Projects") as IEnumerable<ProjectModel>)?.Any() == true, 5000);
                var shown = Get("Projects");
                Assert.Equal("Not shared", Assert.Single((IEnumerable<ProjectModel>)shown).Name);
                ((System.Windows.Input.ICommand)Get("RefreshCommand")).Execute(null);
                // Refresh replaces the Projects instance, so waiting for a different reference
                // detects the reload.
                SpinWait.SpinUntil(() => Get("Projects") != shown, 5000);
                // The filter typed before the refresh still applies to the reloaded list.
                Assert.Equal("Not shared", Assert.Single((IEnumerable<ProjectModel>)Get("Projects")).Name);
            }
        }

        private sealed class Settings : IConfigurationManager
        {
            private readonly string _apiUrl;
            public Settings(string apiUrl) => _apiUrl = apiUrl;
            /// <summary>
            /// Only three keys have values: the API address, the web base and the track-changes
            /// path; every other key reads empty.
            /// </summary>
            public string GetSetting(string name) => name == "BraledorApiUrl" ? _apiUrl : name == "BraledorUrl" ? WebApp : name == "TrackChangesPath" ? "track-changes" : string.Empty;
        }

        private sealed class Recorder : IProcessWrapper
        {
            private readonly List<ProcessStartInfo> _started;
            public Recorder(List<ProcessStartInfo> started) => _started = started;
            /// <summary>
            /// Records the request without starting a process, so the opened URLs can be asserted.
            /// </summary>
            public void StartProcess(ProcessStartInfo processStartInfo) => _started.Add(processStartInfo);
        }

        private sealed class SignedIn : IAuthService
        {
            public Action LogoutCallback { get; set; }
            public TokenReceivedCallback LoginCallback { get; set; }
            /// <summary>
            /// StartLogin does nothing, so only the refresh-token path signs a user in.
            /// </summary>
            public void StartLogin(bool executeSilently) { }
            public bool Logout() => true;
            /// <summary>
            /// Each call builds a fresh token valid from an hour ago to an hour ahead, so signing
            /// in with it always succeeds.
            /// </summary>
            public LoginResult LoginWithRefreshToken() => new LoginResult
            {
                AccessToken = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
                    claims: new[] { new Claim("email", "ann@example.com"), new Claim("http://sydero.com/claims/user_id", "42") },
                    notBefore: DateTime.UtcNow.AddHours(-1), expires: DateTime.UtcNow.AddHours(1)))
            };
        }
    }
}
