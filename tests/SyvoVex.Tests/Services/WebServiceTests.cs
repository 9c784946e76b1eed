/*
 * Drives BraledorService against a local web API and covers projects, file upload and readback,
 * Revit parameters, failure handling when no server answers, and sign-in state read from a JWT
 * access token. xUnit builds a new instance for every test, so each test gets its own API host on
 * a free port and its own service, and Dispose shuts that host down. Sign-in comes from a small
 * auth class whose Result the tests set before logging in, which puts the token's claims and
 * expiry under test control. The last test checks user preferences saved on a Revit document and
 * does not use the server.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Security.Claims;
using Autodesk.Revit.DB;
using BraledorApi;
using Microsoft.AspNetCore.Builder;
using RestSharp;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Common.Persistance;
using SyvoVex.Services.Exceptions;
using Xunit;
using ZenvatroPlugin.Application.API.Abstract.Auth;

namespace SyvoVex.Tests.Services
{
    using Settings = SyvoVex.Tests.Send.Settings;

    public class WebServiceTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system choose a free port; the constructor reads back the
        /// bound address from Urls.
        /// </summary>
        private readonly WebApplication _api = BraledorApiStandIn.Start("http://127.0.0.1:0");
        private readonly FakeAuth _auth = new FakeAuth();
        private readonly BraledorService _service;
        private readonly Settings _settings;

        public WebServiceTests()
        {
            LoggerService.Init();
            _settings = new Settings(_api.Urls.First() + "/");
            _service = new BraledorService(new BraledorRestClientNet8(), _auth, _settings);
        }

        /// <summary>
        /// Waits synchronously because xUnit calls IDisposable.Dispose, which cannot be awaited.
        /// </summary>
        public void Dispose() => _api.DisposeAsync().AsTask().Wait();

        [Fact]
        public void CreatedProjectsAreListed()
        {
            _service.CreateProject();
            _service.CreateProject();

            var projects = _service.GetProjects();
            // Two calls must yield two distinct ids, not one project listed twice.
            Assert.Equal(2, projects.Select(p => p.Id).Distinct().Count());
        }

        [Fact]
        public void ScheduleExportedToExcelIsUploadedAndReadBack()
        {
            _service.CreateProject();
            var projectId = _service.GetProjects().Single().Id;
            // A GUID in the file name keeps repeated or parallel runs from sharing one temporary
            // file.
            var path = Path.Combine(Path.GetTempPath(), $"Revit_Export_{Guid.NewGuid():N}.xlsx");
            ExcelService.SaveToExcel(ScheduleService.ScheduleToTableData(ScheduleRulesTests.DoorSchedule()), path);
            var file = new FileViewModel { Path = path, IsExportSuccessful = true };

            // AddFiles reports failure through the view model rather than by throwing, so
            // IsExportSuccessful staying true is the success check.
            _service.AddFiles(projectId, "Model", new[] { file });

            Assert.True(file.IsExportSuccessful);
            // The Excel file must be listed among the public files and not among the Revit
            // retrieval files.
            Assert.Empty(_service.GetRevitRetrievalFiles(projectId));
            var listed = Assert.Single(_service.GetPublicFiles(projectId));
            Assert.Equal(file.FileName, listed.Name);
            // Reads the uploaded workbook back through the API. Its only sheet holds the headings
            // in row 0 and, in row 2, the first door of the descending width sort.
            var sheet = Assert.Single(new ExcelServiceReader(_settings).ExcelToCSV(_service, projectId, listed.Id)).Value;
            Assert.Equal(new[] { "Mark", "Width" }, sheet[0]);
            Assert.Equal(new[] { "D3", "900" }, sheet[2]);
            File.Delete(path);
        }

        [Fact]
        public void UploadToAnUnknownProjectMarksTheFileFailed()
        {
            var file = new FileViewModel { Path = typeof(WebServiceTests).Assembly.Location, IsExportSuccessful = true };

            // No test creates project 404, so the upload fails; the file is marked failed with
            // UndefinedError and no exception escapes.
            _service.AddFiles(404, "Model", new[] { file });

            Assert.False(file.IsExportSuccessful);
            Assert.Equal(FileExportFailureType.UndefinedError, file.ExportFailureType);
        }

        [Fact]
        public void RevitParameterIsCreatedAndDeleted()
        {
            _service.CreateProject();
            // Cast to int because RevitParameterModel.ProjectId and the parameter calls below take
            // an int.
            var projectId = (int)_service.GetProjects().Single().Id;

            Assert.True(_service.CreateRevitParameter(new RevitParameterModel { ProjectId = projectId, ModelId = "m1", ModelName = "Model", ParameterId = "p1", ParameterName = "Door Mark", ParameterType = "Text" }));
            var created = Assert.Single(_service.GetRevitParameters(projectId));
            Assert.Equal("Door Mark", created.ParameterName);

            Assert.True(_service.DeleteRevitParameter(projectId, created.Id));
            Assert.Empty(_service.GetRevitParameters(projectId));
            // Deleting an id that is already gone returns false instead of throwing.
            Assert.False(_service.DeleteRevitParameter(projectId, created.Id));
        }

        [Fact]
        public void UnreachableServiceThrowsForDataAndGivesNoVersions()
        {
            // Nothing listens on local port 1, so every request from this service fails to
            // connect.
            var service = new BraledorService(new BraledorRestClientNet8(), _auth, new Settings("http://127.0.0.1:1/"));

            // The three calls fail in different ways: listing projects throws, the version lookup
            // returns null, and creating a note returns false.
            Assert.Throws<BraledorServiceRequestFailedException>(() => service.GetProjects());
            Assert.Null(service.GetCurrentVersion());
            Assert.False(service.CreateProjectNote(1, "note"));
        }

        [Fact]
        public void SignedInUserIsReadFromTheAccessTokenUntilItExpires()
        {
            // The token expires in an hour, and its claims carry the email, user id 42 and the
            // premium role that the assertions expect.
            _auth.Result = new LoginResult { AccessToken = Token(DateTime.UtcNow.AddHours(1)) };
            _service.LoginWithRefreshTokenOnly();

            Assert.True(_service.IsSignedIn());
            Assert.Equal("ann@example.com", _service.Email);
            Assert.Equal(42, _service.UserId);
            Assert.True(_service.IsRevitPremium());

            // ResetLoginData drops the signed-in state together with the user id.
            _service.ResetLoginData();
            Assert.False(_service.IsSignedIn());
            Assert.Null(_service.UserId);

            // A token that expired a minute ago is still accepted at login but reads as expired,
            // so the user does not count as signed in.
            _auth.Result = new LoginResult { AccessToken = Token(DateTime.UtcNow.AddMinutes(-1)) };
            _service.LoginWithRefreshTokenOnly();
            Assert.True(_service.IsAccessTokenExpired());
            Assert.False(_service.IsSignedIn());
        }

        [Fact]
        public void UserPreferencesAreSavedOnTheDocumentAndLoadedAgain()
        {
            var service = new UserPreferencesPersistanceService();
            var document = new Document();
            // A document with nothing saved loads null, not an empty string.
            Assert.Null(service.Load(document));

            service.Save(document, "[{\"type\":1}]");

            Assert.Equal("[{\"type\":1}]", service.Load(document));
        }

        /// <summary>
        /// Validity starts two hours before expiry, so a past expiry gives a token that was valid
        /// only in the past.
        /// </summary>
        private static string Token(DateTime expires) => new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
            claims: new[] { new Claim("email", "ann@example.com"), new Claim("http://sydero.com/claims/user_id", "42"), new Claim("http://sydero.com/claims/roles", "RevitPremium") },
            notBefore: expires.AddHours(-2), expires: expires));

        /// <summary>
        /// LoginWithRefreshToken returns whatever Result holds, and StartLogin passes it straight
        /// to LoginCallback, which therefore must be set before StartLogin is called.
        /// </summary>
        private sealed class FakeAuth : IAuthService
        {
            public LoginResult Result { get; set; }
            public Action LogoutCallback { get; set; }
            public TokenReceivedCallback LoginCallback { get; set; }
            public void StartLogin(bool executeSilently) => LoginCallback(Result);
            public LoginResult LoginWithRefreshToken() => Result;
            public bool Logout() => true;
        }
    }
}
