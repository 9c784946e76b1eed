/*
 * The add-in's client of the Braledor web service. Every call is a plain REST request on an
 * absolute URL made from the BraledorApiUrl setting (the rest client has no base URL), carrying the
 * signed-in user's access token; a failed request throws BraledorServiceRequestFailedException,
 * except the calls that answer with a bool and the metrics, which must not stop a command. Files
 * are uploaded by PUT on the SAS URL the service hands out for them. The sign-in itself is
 * IAuthService's: this class keeps the last sign-in result and reads the user's claims from its
 * access token.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using RestSharp;
using SyvoVex.Models;
using SyvoVex.Models.AdvRetrieve;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Exceptions;
using SyvoVex.Services.Models;
using ZenvatroPlugin.Application.API.Abstract.Auth;
using ZenvatroPlugin.Application.API.Abstract.Services;

namespace SyvoVex.Services
{
    public class BraledorService : IBraledorService
    {
        /// <summary>
        /// A prefix for the service's own claim types; the standard email and name claims are read
        /// without it.
        /// </summary>
        private const string ClaimsNamespace = "http://sydero.com/claims/";
        private readonly IBraledorRestClient _restClient;
        private readonly IAuthService _authService;
        private readonly IConfigurationManager _configuration;
        /// <summary>
        /// Start times keyed by command name: a second start of the same command replaces the
        /// timer, and LogCommandDurationMetric removes it.
        /// </summary>
        private readonly Dictionary<string, Stopwatch> _commandStopwatches = new Dictionary<string, Stopwatch>();
        /// <summary>
        /// Null while signed out. The login callback and LoginWithRefreshTokenOnly set it;
        /// ResetLoginData clears it.
        /// </summary>
        private LoginResult _login;

        public BraledorService(IBraledorRestClient restClient, IAuthService authService, IConfigurationManager configuration)
        {
            _restClient = restClient;
            _authService = authService;
            _configuration = configuration;
            // A null result counts as a failed sign-in. The result is stored before the metric and
            // the outer callback run, so both already see the new sign-in state.
            _authService.LoginCallback = result =>
            {
                _login = result;
                LogLoginResultMetric(result != null, result == null ? "No token received" : null);
                LoginCallback?.Invoke();
            };
        }

        public Action LoginCallback { get; set; }

        public string Email => GetClaim("email");
        public string Name => GetClaim("name");
        public string Roles => GetClaim(ClaimsNamespace + "roles");
        public string UserType => GetClaim(ClaimsNamespace + "user_type");
        /// <summary>
        /// Null when the claim is missing or not a number.
        /// </summary>
        public long? UserId => long.TryParse(GetClaim(ClaimsNamespace + "user_id"), out var id) ? id : null;

        public List<ProjectModel> GetProjects() => Get<List<ProjectModel>>("projects");

        public ProjectDetailsModel GetProjectDetails(long projectId) => Get<ProjectDetailsModel>($"projects/{projectId}");

        public void CreateProject() => Send(Method.Post, "projects", new { });

        public List<BraledorFileModel> GetPublicFiles(long? projectId) => Get<List<BraledorFileModel>>($"projects/{projectId}/files?kind=public");

        public List<BraledorFileModel> GetRevitRetrievalFiles(long? projectId) => Get<List<BraledorFileModel>>($"projects/{projectId}/files?kind=retrieval");

        public string GetRetrievalFileSasUrl(long projectId, long id) => Get<FileSasResponseModel>($"projects/{projectId}/files/{id}/sas")?.SasUrl;

        /// <summary>
        /// Uploads each successfully exported file: asks for a SAS URL, then PUTs the file's bytes on it.
        /// A file that fails is marked unsuccessful, Blocked when the service refuses it (403) and
        /// InvalidFileType when it does not take its type (415).
        /// </summary>
        public void AddFiles(long projectId, string projectName, IEnumerable<FileViewModel> files, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Cancellation is checked only before each file: a file already started finishes, and
            // the files after it keep their flags untouched.
            foreach (var file in files)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // Execute, not Send, so a refused request does not throw; its status code chooses
                // the failure type below.
                var sasResponse = Execute(Method.Post, $"projects/{projectId}/files/sas",
                    new { file.FileName, file.Description, ModelName = projectName, Kind = "public" });
                var sas = sasResponse.IsSuccessful ? JsonConvert.DeserializeObject<FileSasResponseModel>(sasResponse.Content) : null;
                RestResponse upload = null;
                if (sas != null)
                {
                    // Built directly on the absolute SAS URL, not through Execute, so it carries
                    // no bearer token.
                    var request = new RestRequest(sas.SasUrl, Method.Put);
                    // The whole file is read into memory as the request body.
                    _restClient.AddParameter(request, file.FileName, File.ReadAllBytes(file.Path), RestSharp.ParameterType.RequestBody, "application/octet-stream");
                    upload = _restClient.Execute(request);
                }

                file.IsExportSuccessful = upload?.IsSuccessful == true;
                if (!file.IsExportSuccessful)
                {
                    // The type comes from the SAS request's status, not the upload's. If the SAS
                    // request answers 200 and the PUT then fails, the 200 matches neither case and
                    // gives UndefinedError.
                    file.ExportFailureType = (int)sasResponse.StatusCode switch
                    {
                        403 => FileExportFailureType.Blocked,
                        415 => FileExportFailureType.InvalidFileType,
                        _ => FileExportFailureType.UndefinedError
                    };
                    // Reports the upload's error when an upload was tried, otherwise the SAS
                    // request's.
                    LoggerService.LogInfo($"AddFiles: upload of [{file.FileName}] failed: {ErrorMessage(upload ?? sasResponse)}");
                }
            }
        }

        public void UpdateImportOpeningFileRecord(long projectId, BraledorFileModel file) => Send(Method.Put, $"projects/{projectId}/files/{file.Id}/imported", new { });

        public List<OpeningViewModel> GetExistingOpenings(ProjectModel project) => Get<List<OpeningViewModel>>($"projects/{project.Id}/openings?specId={project.LastSpecId}");

        /// <summary>
        /// Answers false rather than throwing when the service refuses the note.
        /// </summary>
        public bool CreateProjectNote(long? projectId, string content) => TrySend(Method.Post, $"projects/{projectId}/notes", new { Content = content });

        public bool SetHasUsedRevit(long projectId) => TrySend(Method.Put, $"projects/{projectId}/has-used-revit", new { });

        public List<RevitParameterModel> GetRevitParameters(int projectId) => Get<List<RevitParameterModel>>($"projects/{projectId}/revit-parameters");

        public bool CreateRevitParameter(RevitParameterModel revitParameterModel) => TrySend(Method.Post, $"projects/{revitParameterModel.ProjectId}/revit-parameters", revitParameterModel);

        public bool UpdateRevitParameter(RevitParameterModel revitParameterModel) => TrySend(Method.Put, $"projects/{revitParameterModel.ProjectId}/revit-parameters/{revitParameterModel.Id}", revitParameterModel);

        /// <summary>
        /// Sent without a body.
        /// </summary>
        public bool DeleteRevitParameter(int projectId, int id) => TrySend(Method.Delete, $"projects/{projectId}/revit-parameters/{id}");

        /// <summary>
        /// The version notices for this add-in, or null when the service cannot be reached.
        /// </summary>
        public List<VersionViewModel> GetCurrentVersion()
        {
            try
            {
                // Only request failures are caught; content that does not deserialize still
                // throws.
                return Get<List<VersionViewModel>>("versions");
            }
            catch (BraledorServiceRequestFailedException ex)
            {
                LoggerService.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// An empty string or JSON "null" gives an empty list; malformed JSON throws.
        /// </summary>
        public List<AdvRetrieveHardwareProduct> ParseHardwareProducts(string productsStr) =>
            string.IsNullOrEmpty(productsStr) ? new List<AdvRetrieveHardwareProduct>() : JsonConvert.DeserializeObject<List<AdvRetrieveHardwareProduct>>(productsStr) ?? new List<AdvRetrieveHardwareProduct>();

        /// <summary>
        /// The roles claim is split on commas and spaces, and the match ignores case. For example,
        /// "Admin, RevitPremium" splits into "Admin", "" and "RevitPremium", and the last piece
        /// matches.
        /// </summary>
        public bool IsRevitPremium() => (Roles ?? string.Empty).Split(',', ' ').Contains("RevitPremium", StringComparer.OrdinalIgnoreCase);

        public void Log(string errorMessage) => Log(errorMessage, null, Email);

        /// <summary>
        /// TrySend's bool is dropped, so a failed log request is only written to the local log.
        /// </summary>
        public void Log(string errorMessage, string description, string email) => TrySend(Method.Post, "logs", new { Message = errorMessage, Description = description, Email = email });

        public bool CreateSupportTicket(string errorMessage, string description, string email) => TrySend(Method.Post, "support-tickets", new { Message = errorMessage, Description = description, Email = email });

        public void LogMetric(BaseMetricLogItemViewModel metric) => TrySend(Method.Post, "metrics", metric);

        public void LogCommandStartExecutionMetric(string commandName)
        {
            // Restarts the timer if this command's timer is already running.
            _commandStopwatches[commandName] = Stopwatch.StartNew();
            LogMetric("Command Started", commandName);
        }

        public void LogCommandDurationMetric(string commandName, long projectId = 0)
        {
            // Remove also takes the timer out, so a second call without a new start logs nothing.
            if (_commandStopwatches.Remove(commandName, out var stopwatch))
            {
                LogMetric("Command Duration", new { commandName, DurationMs = stopwatch.ElapsedMilliseconds }, projectId);
            }
        }

        public void LogReportClickMetric(string tool, long projectId = 0) => LogMetric("Report Click", tool, projectId);
        public void LogReviewClickMetric(string tool, long projectId = 0) => LogMetric("Review Click", tool, projectId);
        public void LogPluginStartupMetric() => LogMetric("Plugin Startup", new { ServiceManager.RevitBuildVersion, ServiceManager.ZenvatroPluginVersion });
        public void LogPluginLoadTimeMetric(long loadTimeMs) => LogMetric("Plugin Load Time", loadTimeMs);
        public void LogPluginUnloadTimeMetric(long unloadTimeMs) => LogMetric("Plugin Unload Time", unloadTimeMs);
        public void LogLoginResultMetric(bool success, string failureReason = null) => LogMetric("Login Result", new { success, failureReason });
        public void LogSignOutMetric() => LogMetric("Sign Out", Email);
        public void LogWizardCancelledMetric(string wizardName, string currentStep, long projectId = 0) => LogMetric("Wizard Cancelled", new { wizardName, currentStep }, projectId);
        public void LogCommandFailureMetric(string commandName, Exception ex, long projectId = 0) => LogMetric("Command Failure", new { commandName, Error = ex?.Message }, projectId);
        public void LogStepSkippedMetric(string wizardName, string skippedStep, long projectId = 0) => LogMetric("Step Skipped", new { wizardName, skippedStep }, projectId);
        public void LogFeatureUsedMetric(string featureName, object payload = null, long projectId = 0) => LogMetric("Feature Used", new { featureName, payload }, projectId);

        /// <summary>
        /// The false flag asks IAuthService for the interactive sign-in; SilentLogin passes true.
        /// </summary>
        public void Login() => _authService.StartLogin(false);

        public void SilentLogin() => _authService.StartLogin(true);

        public void LoginWithRefreshTokenOnly() => _login = _authService.LoginWithRefreshToken();

        /// <summary>
        /// Needs a token that parses and has not expired; a token that does not parse counts as
        /// expired, so the user is not signed in.
        /// </summary>
        public bool IsSignedIn() => !string.IsNullOrEmpty(_login?.AccessToken) && !IsAccessTokenExpired();

        public bool IsAccessTokenExpired()
        {
            var token = ReadAccessToken();
            // A token without an expiry claim has ValidTo equal to DateTime.MinValue, so it counts
            // as expired.
            return token == null || token.ValidTo <= DateTime.UtcNow;
        }

        public void Signout()
        {
            // Logged first, while Email can still be read and the token still goes with the
            // request.
            LogSignOutMetric();
            _authService.Logout();
            ResetToken();
        }

        /// <summary>
        /// Forgets the sign-in and deletes the stored refresh token, so the next sign-in asks for credentials.
        /// </summary>
        public void ResetToken()
        {
            ResetLoginData();
            if (File.Exists(Constants.TokenPath))
            {
                File.Delete(Constants.TokenPath);
            }
        }

        /// <summary>
        /// Forgets the sign-in held in memory; the refresh token stays, so a silent sign-in renews it.
        /// </summary>
        public void ResetLoginData() => _login = null;

        /// <summary>
        /// The token is parsed again on each call, without checking its signature. A token the
        /// constructor rejects with ArgumentException is logged and treated as absent.
        /// </summary>
        private JwtSecurityToken ReadAccessToken()
        {
            try
            {
                return string.IsNullOrEmpty(_login?.AccessToken) ? null : new JwtSecurityToken(_login.AccessToken);
            }
            catch (ArgumentException ex)
            {
                LoggerService.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// The first claim of the given type, or null when signed out or when the token lacks it.
        /// </summary>
        private string GetClaim(string type) => ReadAccessToken()?.Claims.FirstOrDefault(c => c.Type == type)?.Value;

        /// <summary>
        /// Strings are sent as they are, other values as JSON: LogPluginLoadTimeMetric(850) sends
        /// "850", and an anonymous object sends its JSON.
        /// </summary>
        private void LogMetric(string description, object value, long projectId = 0) => LogMetric(new BaseMetricLogItemViewModel
        {
            ProjectId = projectId,
            MetricDescription = description,
            MetricValue = value as string ?? JsonConvert.SerializeObject(value)
        });

        /// <summary>
        /// Send throws on failure, so only the content of a successful response is deserialized.
        /// </summary>
        private T Get<T>(string path) => JsonConvert.DeserializeObject<T>(Send(Method.Get, path).Content);

        private RestResponse Send(Method method, string path, object body = null)
        {
            var response = Execute(method, path, body);
            if (!response.IsSuccessful)
            {
                // The message holds the method, path, numeric status and the service's error text;
                // the transport exception stays attached as the inner exception.
                throw new BraledorServiceRequestFailedException($"{method} {path} failed ({(int)response.StatusCode}): {ErrorMessage(response)}", response.ErrorException);
            }

            return response;
        }

        /// <summary>
        /// Catches only request failures; any other exception still propagates.
        /// </summary>
        private bool TrySend(Method method, string path, object body = null)
        {
            try
            {
                Send(method, path, body);
                return true;
            }
            catch (BraledorServiceRequestFailedException ex)
            {
                LoggerService.LogException(ex);
                return false;
            }
        }

        private RestResponse Execute(Method method, string path, object body = null)
        {
            // The setting and the path are joined as they stand: a base ending in "/api/" and the
            // path "projects" give ".../api/projects".
            var request = new RestRequest(_configuration.GetSetting("BraledorApiUrl") + path, method);
            if (!string.IsNullOrEmpty(_login?.AccessToken))
            {
                // Without a token the request goes out without an Authorization header.
                request.AddHeader("Authorization", "Bearer " + _login.AccessToken);
            }

            if (body != null)
            {
                // The body is serialised here with Newtonsoft and sent as a JSON request body.
                _restClient.AddParameter(request, "body", JsonConvert.SerializeObject(body), RestSharp.ParameterType.RequestBody, "application/json");
            }

            return _restClient.Execute(request);
        }

        private static string ErrorMessage(RestResponse response)
        {
            try
            {
                // The service's JSON error message comes first, then RestSharp's own error
                // message, as for a transport failure. Content that is not JSON is returned raw.
                return JsonConvert.DeserializeObject<BraledorServiceErrorResponse>(response.Content ?? string.Empty)?.Message ?? response.ErrorMessage;
            }
            catch (JsonException)
            {
                return response.Content;
            }
        }
    }
}
