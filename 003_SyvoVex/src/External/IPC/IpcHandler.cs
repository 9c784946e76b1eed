/*
 * Watches a request folder for new JSON files, reads each one as a loose dictionary and routes it
 * by its RequestType to one of three places: a service helper, model work passed to the event
 * handler, or a fixed default reply. The result is written to a response folder. The constructor
 * creates the folders and wires the watcher, but nothing is picked up until Start is called. Stop
 * disables the watcher and cancels the token shared by every response write. Each created file is
 * handled on its own fire-and-forget task, so several requests can be in progress at once, and
 * errors are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Threading.Tasks;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using Braledor.Services.AdvancedRetrieve.DTOs;
using Braledor.Services.AdvancedRetrieve.Utilities;
using SyvoVex.External.Interfaces;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Views.ExternalEventProcessing;

namespace SyvoVex.External.IPC;

public class IpcHandler : IIpcHandler, IDisposable
{
    private readonly string _baseDirectory;
    private readonly string _requestDirectory;
    private readonly string _responseDirectory;
    private readonly JsonSerializerSettings _jsonSettings;
    private readonly FileSystemWatcher _watcher;
    private readonly IBraledorService _braledorService;
    private readonly RevitEventHandler _revitEventHandler;
    private readonly RevitHelper _revitHelper;
    private readonly BraledorServiceHelper _braledorServiceHelper;
    /// <summary>
    /// Shared by every response write; Stop cancels it and Dispose releases it.
    /// </summary>
    private System.Threading.CancellationTokenSource _cts = new System.Threading.CancellationTokenSource();
    private bool _disposed = false;

    public IpcHandler(IBraledorService braledorService, RevitEventHandler revitEventHandler, string baseDirectory)
    {
        _baseDirectory = baseDirectory;
        _requestDirectory = Path.Combine(_baseDirectory, "Requests");
        _responseDirectory = Path.Combine(_baseDirectory, "Responses");
        // The same settings read requests and write responses, so both directions use one JSON
        // format.
        _jsonSettings = IpcUtilities.DefaultJsonSettings;
        _braledorService = braledorService;
        _revitEventHandler = revitEventHandler;
        _revitHelper = new RevitHelper();
        _braledorServiceHelper = new BraledorServiceHelper(braledorService);

        // The folders must exist before the watcher is built, because FileSystemWatcher's
        // constructor throws for a missing path.
        EnsureDirectoriesExist();
        // Only the Created event is handled, so rewriting an existing request file in place is not
        // processed a second time.
        _watcher = new FileSystemWatcher(_requestDirectory, "*.json")
        {
            NotifyFilter = NotifyFilters.FileName | NotifyFilters.CreationTime
        };
        _watcher.Created += OnRequestFileCreated;
    }

    /// <summary>
    /// Failures are logged and swallowed so the constructor carries on; the base folder is only
    /// checked when its path is non-empty.
    /// </summary>
    private void EnsureDirectoriesExist()
    {
        try
        {
            if (!string.IsNullOrEmpty(_baseDirectory) && !Directory.Exists(_baseDirectory))
            {
                Directory.CreateDirectory(_baseDirectory);
                LoggerService.LogInfo($"Created directory: {_baseDirectory}");
            }

            if (!Directory.Exists(_requestDirectory))
            {
                Directory.CreateDirectory(_requestDirectory);
                LoggerService.LogInfo($"Created directory: {_requestDirectory}");
            }

            if (!Directory.Exists(_responseDirectory))
            {
                Directory.CreateDirectory(_responseDirectory);
                LoggerService.LogInfo($"Created directory: {_responseDirectory}");
            }
        }
        catch (Exception ex)
        {
            LoggerService.LogInfo($"Error creating IPC directories: {ex.Message}");
            LoggerService.LogException(ex);
        }
    }

    public void Start()
    {
        // The watcher reports only files created after this point, so request files already in the
        // folder are never handled.
        if (_cts.IsCancellationRequested)
        {
            _cts = new System.Threading.CancellationTokenSource();
        }
        _watcher.EnableRaisingEvents = true;
    }

    public void Stop()
    {
        _watcher.EnableRaisingEvents = false;
        // The token reaches only the response writes, so requests already dispatched still run,
        // but their writes receive a cancelled token.
        _cts.Cancel();
    }

    private void OnRequestFileCreated(object sender, FileSystemEventArgs e)
    {
        // The task is discarded so the watcher's thread returns at once; every exception is caught
        // inside ProcessRequestFileAsync, so none is left unobserved.
        _ = ProcessRequestFileAsync(e);
    }

    private async Task ProcessRequestFileAsync(FileSystemEventArgs e)
    {
        // Repeats the watcher's filter as a guard before any file access.
        if (!e.FullPath.EndsWith(".json", StringComparison.OrdinalIgnoreCase)) return;

        // Wait for file to be released
        for (int i = 0; i < 10; i++)
        {
            // Up to ten tries, 500 ms apart (about five seconds), to open the file while its
            // writer may still hold it. After the tenth failure the loop simply ends, the read
            // below may then throw, and the outer catch logs it.
            try
            {
                // The open is only a probe: it succeeds once no other handle denies read sharing
                // and is closed immediately.
                using (File.Open(e.FullPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    break;
                }
            }
            catch (IOException) { await Task.Delay(500); }
        }

        try
        {
            dynamic requestDoc;
            using (var stream = File.OpenText(e.FullPath))
            using (var reader = new JsonTextReader(stream))
            {
                var serializer = JsonSerializer.Create(_jsonSettings);
                // Reading into ExpandoObject keeps every field, so each case can pull out its own
                // Payload without a fixed request class.
                requestDoc = serializer.Deserialize<ExpandoObject>(reader);
            }

            var dict = requestDoc as IDictionary<string, object>;
            // Files lacking either key are dropped without any response.
            if (dict == null || !dict.ContainsKey("RequestId") || !dict.ContainsKey("RequestType")) return;

            var requestId = dict["RequestId"]?.ToString();
            var requestType = dict["RequestType"]?.ToString();

            object response;

            switch (requestType)
            {
                case "GetProjects":
                    response = _braledorServiceHelper.GetProjects();
                    break;
                case "GetProjectWarnings":
                    // Payload is round-tripped through JSON to turn the expando into the typed
                    // request. A missing Payload key throws KeyNotFoundException, which the outer
                    // catch logs, and no response is written.
                    var getWarningsJson = JsonConvert.SerializeObject(dict["Payload"]);
                    var getWarningsRequest = JsonConvert.DeserializeObject<GetProjectWarningsRequest>(getWarningsJson);
                    response = await _braledorServiceHelper.GetProjectWarningsAsync(getWarningsRequest);
                    break;
                case "GetPhases":
                    // Model queries go through RaiseAsync so the lambda runs on the host's event
                    // thread; the await resumes once it has produced a result.
                    response = await _revitEventHandler.RaiseAsync<GetPhasesResponse>(app => _revitHelper.GetPhases(app));
                    break;
                case "GetPhaseFilters":
                    response = await _revitEventHandler.RaiseAsync<GetPhaseFiltersResponse>(app => _revitHelper.GetPhaseFilters(app));
                    break;
                case "GetSchedules":
                    response = await _revitEventHandler.RaiseAsync<GetSchedulesResponse>(app => _revitHelper.GetSchedules(app));
                    break;
                case "CheckSchedulesExist":
                    response = await _revitEventHandler.RaiseAsync<CheckSchedulesExistResponse>(app => _revitHelper.CheckSchedulesExist(app));
                    break;
                case "GetAllParameters":
                    response = await _revitEventHandler.RaiseAsync<GetAllParametersResponse>(app => _revitHelper.GetAllParameters(app));
                    break;
                case "GetGroupedParameters":
                    var payloadJson = JsonConvert.SerializeObject(dict["Payload"]);
                    var request = JsonConvert.DeserializeObject<GetGroupedParametersRequest>(payloadJson);
                    // A null payload falls back to an empty id list and false, so the helper
                    // always receives non-null arguments.
                    var scheduleIds = request?.ScheduleIds ?? new List<string>();
                    var includeAllParameters = request?.IncludeAllParameters ?? false;
                    response = await _revitEventHandler.RaiseAsync<GetGroupedParametersResponse>(app => _revitHelper.GetGroupedParameters(app, scheduleIds, includeAllParameters));
                    break;
                case "GetBraledorDataOptions":
                    // Called directly, not through the event handler.
                    response = await _revitHelper.GetBraledorDataOptionsAsync();
                    break;
                case "CheckBraledorParameterExists":
                    response = await _revitEventHandler.RaiseAsync<CheckBraledorParameterExistsResponse>(app => _revitHelper.CheckBraledorParameterExists(app));
                    break;
                case "CreateBraledorParameter":
                    var createParamJson = JsonConvert.SerializeObject(dict["Payload"]);
                    var createParamRequest = JsonConvert.DeserializeObject<CreateBraledorParameterRequest>(createParamJson);
                    response = await _revitEventHandler.RaiseAsync<CreateBraledorParameterResponse>(app => _revitHelper.CreateBraledorParameter(app, createParamRequest));
                    break;
                case "GetOpeningsCount":
                    response = await _revitEventHandler.RaiseAsync<GetOpeningsCountResponse>(app => _revitHelper.GetOpeningsCount(app));
                    break;
                case "Retrieve":
                    var retrieveJson = JsonConvert.SerializeObject(dict["Payload"]);
                    var retrieveRequest = JsonConvert.DeserializeObject<RetrieveRequest>(retrieveJson);
                    response = await _revitEventHandler.RaiseAsync<RetrieveResponse>(app => _revitHelper.ProcessRetrieve(app, retrieveRequest, _braledorService));
                    break;
                case "SavePreferences":
                    response = await _revitEventHandler.RaiseAsync<SavePreferencesResponse>(app => new SavePreferencesResponse { Success = true, ErrorMessage = string.Empty });
                    break;
                case "LoadPreferences":
                    response = await _revitEventHandler.RaiseAsync<LoadPreferencesResponse>(app => new LoadPreferencesResponse { Success = true, Config = null, ErrorMessage = string.Empty });
                    break;
                case "LogMetric":
                    // Handled synchronously, without touching the model.
                    response = HandleLogMetricRequest(dict);
                    break;
                default:
                    // Types not matched above get a fixed reply from CreateEmptyResponse, or null.
                    response = CreateEmptyResponse(requestType);
                    break;
            }

            // A null response or a missing id or type means no file is written, and the companion
            // gets no reply.
            if (response != null && !string.IsNullOrEmpty(requestId) && !string.IsNullOrEmpty(requestType))
            {
                // Example: type GetPhases with id 42 gives Responses/GetPhases_42_response.json.
                // Both parts come from the request, so a value with path segments could point
                // elsewhere, and the check below refuses that.
                var responseFile = Path.Combine(_responseDirectory, $"{requestType}_{requestId}_response.json");
                if (!IsPathInsideDirectory(responseFile, _responseDirectory))
                {
                    LoggerService.LogInfo($"Response path for request type {requestType} is outside the response directory; no response written.");
                    return;
                }
                await IpcUtilities.WriteJsonToFileAsync(response, responseFile, _jsonSettings, _cts.Token);
            }
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
        }
    }

    private static bool IsPathInsideDirectory(string path, string directory)
    {
        // Appending exactly one separator stops a sibling such as "Responses2" from passing the
        // prefix test against "Responses\".
        var fullDirectory = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        var fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(fullDirectory, StringComparison.OrdinalIgnoreCase);
    }

    private object HandleLogMetricRequest(IDictionary<string, object> requestDict)
    {
        try
        {
            // A missing Payload leaves payloadObj null, which serialises to "null" and
            // deserialises to null, so a payload with default fields is used.
            requestDict.TryGetValue("Payload", out var payloadObj);
            var payloadJson = JsonConvert.SerializeObject(payloadObj);
            var metric = JsonConvert.DeserializeObject<AdvancedRetrieveMetricPayload>(payloadJson)
                         ?? new AdvancedRetrieveMetricPayload();

            LoggerService.LogInfo($"IPC LogMetric received. Kind={metric.Kind} Tool={metric.Tool} Step={metric.Step} ProjectId={metric.ProjectId}");

            // Kind selects the metric. Tool defaults to "Advanced Retrieve" and ProjectId to 0
            // when absent; an unknown Kind is only logged but still answers Success.
            switch (metric.Kind)
            {
                case "ReportClicked":
                    _braledorService.LogReportClickMetric(metric.Tool ?? "Advanced Retrieve", metric.ProjectId);
                    break;
                case "ReviewClicked":
                    _braledorService.LogReviewClickMetric(metric.Tool ?? "Advanced Retrieve", metric.ProjectId);
                    break;
                case "Cancelled":
                    _braledorService.LogWizardCancelledMetric(metric.Tool ?? "Advanced Retrieve", metric.Step, metric.ProjectId);
                    break;
                default:
                    LoggerService.LogInfo($"IPC LogMetric: unknown Kind '{metric.Kind}'.");
                    break;
            }

            // An anonymous object serialises like the DTOs, giving {"Success":true}, or Success
            // false with ErrorMessage from the catch.
            return new { Success = true };
        }
        catch (Exception ex)
        {
            LoggerService.LogException(ex);
            return new { Success = false, ErrorMessage = ex.Message };
        }
    }

    /// <summary>
    /// Shape of the LogMetric payload; missing fields stay null, and ProjectId stays 0.
    /// </summary>
    private class AdvancedRetrieveMetricPayload
    {
        public string Kind { get; set; }
        public string Tool { get; set; }
        public string Step { get; set; }
        public long ProjectId { get; set; }
    }

    /// <summary>
    /// Supplies fixed replies for request types that have no case of their own above, for example
    /// GetSettings answers Success with null Settings. Any other type is logged and returns null,
    /// so no response file is written.
    /// </summary>
    private object CreateEmptyResponse(string requestType)
    {
        switch (requestType)
        {
            case "CheckSchedulesExist":
                return new CheckSchedulesExistResponse { Success = true, MultiRetrieveScheduleExists = true, StaticScheduleExists = false, ErrorMessage = string.Empty };
            case "GetSettings":
                return new GetSettingsResponse { Success = true, Settings = null, ErrorMessage = string.Empty };
            case "SaveSettings":
                return new SaveSettingsResponse { Success = true, ErrorMessage = string.Empty };
            case "GetProjectWarnings":
                return new GetProjectWarningsResponse { Success = true, Warning = new ProjectWarning { WarningType = ProjectWarningType.None }, ErrorMessage = string.Empty };
            default:
                LoggerService.LogInfo($"Unknown request type: {requestType}");
                return null;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// When disposing is false (finalizer path), managed members are left alone, since they may
    /// already have been finalized.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        // Repeat calls do nothing.
        if (_disposed) return;

        if (disposing)
        {
            _watcher?.Dispose();
            _cts?.Dispose();
        }

        _disposed = true;
    }

    ~IpcHandler()
    {
        Dispose(false);
    }
}
