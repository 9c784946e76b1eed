/*
 * Answers JSON requests that appear in a per-user Requests folder and writes each answer as a JSON
 * file into a sibling Responses folder. A FileSystemWatcher calls OnRequestFileCreated, which
 * starts ProcessRequestFileAsync without awaiting it. That method waits until the file is
 * readable, reads RequestId and RequestType, and hands the type to one builder. Builders that read
 * or change the Revit model do that work inside RevitEventHandler.RaiseAsync and await its result.
 * Data options, projects and warnings come from fixed data or from IBraledorService. Start must run
 * before any file is seen, and Stop cancels the token shared by all response writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Views.ExternalEventProcessing;
using Braledor.Services.AdvancedRetrieve.DTOs;
using Braledor.Services.AdvancedRetrieve.Utilities;
using RevitApp = Autodesk.Revit.ApplicationServices.Application;

namespace Braledor.Services.AdvancedRetrieve.DataProviders
{
    /// <summary>
    /// Watches the IPC request folder and processes incoming requests.
    /// </summary>
    public class IpcRequestListener : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the Requests and Responses paths
        /// built there can rest on this value. Both folders live under
        /// RegistryService.UserDataFolderPath.
        /// </summary>
        private readonly string _baseDirectory =
            Path.Combine(RegistryService.UserDataFolderPath, "BraledorRevitIPC");

        private readonly string _requestDirectory;
        private readonly string _responseDirectory;
        /// <summary>
        /// The same settings are used to read request files and to write responses. Nested payloads
        /// are bound later with JsonConvert defaults instead of these settings.
        /// </summary>
        private readonly JsonSerializerSettings _jsonSettings;
        private readonly FileSystemWatcher _watcher;
        /// <summary>
        /// Stop cancels this source and every response write receives its token. Start replaces a
        /// cancelled source, so writes after a restart get a live token.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        private readonly IBraledorService _braledorService;
        private readonly RevitEventHandler _revitEventHandler;
        private bool _disposed = false;

        /// <summary>
        /// FileSystemWatcher's constructor rejects a folder that doesn't exist, so the Requests
        /// folder must already be on disk when this runs; nothing here creates it.
        /// </summary>
        public IpcRequestListener(IBraledorService braledorService, RevitEventHandler revitEventHandler)
        {
            _requestDirectory = Path.Combine(_baseDirectory, "Requests");
            _responseDirectory = Path.Combine(_baseDirectory, "Responses");
            _jsonSettings = IpcUtilities.DefaultJsonSettings;
            _braledorService = braledorService;
            _revitEventHandler = revitEventHandler;

            // Only the Created event is handled, so a request must appear by being created in the
            // folder. Renaming a file inside the folder, for instance from a .tmp name to a .json
            // name, raises Renamed, which isn't handled, so that file is never processed.
            _watcher = new FileSystemWatcher(_requestDirectory, "*.json")
            {
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.CreationTime
            };
            // The handler is attached once here. Start and Stop only toggle EnableRaisingEvents,
            // so it is never attached twice.
            _watcher.Created += OnRequestFileCreated;
        }

        /// <summary>
        /// Nothing is reported until this runs. Files already in the folder at that moment raise no
        /// Created event and stay unanswered.
        /// </summary>
        public void Start()
        {
            if (_cts.IsCancellationRequested)
                _cts = new CancellationTokenSource();
            _watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Turning events off stops new requests, but requests already in progress carry on, and
        /// only their response writes see the cancelled token. A later Start resumes watching with
        /// a fresh token source.
        /// </summary>
        public void Stop()
        {
            _watcher.EnableRaisingEvents = false;
            _cts.Cancel();
        }

        /// <summary>
        /// Each created file gets its own task, so requests arriving together run concurrently. The
        /// returned task is discarded, so nothing here waits for it or observes its outcome.
        /// </summary>
        private void OnRequestFileCreated(object sender, FileSystemEventArgs e)
        {
            // Fire-and-forget; deliberately not awaited.
            _ = ProcessRequestFileAsync(e);
        }

        // Polls until the request file can be opened for reading.
        private static readonly TimeSpan PollDelay = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// With 500 ms between tries, ten failed opens add up to about five seconds of waiting.
        /// After that the loop ends and the read below is attempted anyway, so a file that is still
        /// locked fails there and is only logged.
        /// </summary>
        private const int MaxPollAttempts = 10;

        /// <summary>
        /// The steps run in a fixed order: wait until the file is readable, parse it into a dynamic
        /// dictionary, pick a builder by RequestType, then write an answer named after the type and
        /// id. Any failure after the wait is logged, and no response file is written for that
        /// request.
        /// </summary>
        private async Task ProcessRequestFileAsync(FileSystemEventArgs e)
        {
            // The extension is rechecked without regard to case, so only names ending in .json go
            // on to the polling step.
            if (!Path.GetFileName(e.FullPath).EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                return;

            // Poll with a fixed delay until the file is fully written.
            for (int attempts = 0; attempts < MaxPollAttempts; attempts++)
            {
                try
                {
                    // Opening with FileShare.Read throws an IOException while another handle still
                    // holds write access. That failure is what tells a file still being written
                    // apart from a finished one.
                    using (File.Open(e.FullPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // The break leaves the loop after the using block has closed this probe
                        // handle, so the real read below opens the file afresh.
                        break;
                    }
                }
                catch (IOException)
                {
                    // The delay follows only a failed open, so a file that is ready on the first
                    // try is read without waiting.
                    await Task.Delay(PollDelay);
                }
            }

            // Everything from parsing to writing sits in this try, so a malformed file or a failed
            // write ends in a log entry rather than on the discarded task.
            try
            {
                dynamic requestDoc;
                using (var stream = File.OpenText(e.FullPath))
                using (var reader = new JsonTextReader(stream))
                {
                    var serializer = JsonSerializer.Create(_jsonSettings);
                    // ExpandoObject keeps every top-level property whatever the request type, and
                    // nested objects such as Payload also come back as ExpandoObject. That is why
                    // later branches reserialize Payload before binding it to a typed request.
                    requestDoc = serializer.Deserialize<System.Dynamic.ExpandoObject>(reader);
                }

                var dict = (IDictionary<string, object>)requestDoc;
                // A parsed object without RequestId or RequestType is dropped with no log entry
                // and no response. ExpandoObject keys are case-sensitive, so a key spelled
                // requestId does not count.
                if (!(dict != null && dict.ContainsKey("RequestId") && dict.ContainsKey("RequestType")))
                    return;

                // Both values go through ToString, so a numeric RequestId such as 42 becomes "42".
                // A JSON null gives null, which later blocks the response write.
                string requestId = dict["RequestId"]?.ToString();
                string requestType = dict["RequestType"]?.ToString();

                // Build response asynchronously based on request type
                object response;
                // Types are matched with ordinal, case-sensitive equality, so "getphases" falls
                // through to CreateEmptyResponse. It has no case there either, so it gets no
                // response.
                if (requestType == "GetPhases")
                {
                    response = await CreateGetPhasesResponseAsync();
                }
                else if (requestType == "GetPhaseFilters")
                {
                    response = await CreateGetPhaseFiltersResponseAsync();
                }
                else if (requestType == "GetSchedules")
                {
                    response = await CreateGetSchedulesResponseAsync();
                }
                else if (requestType == "GetAllParameters")
                {
                    response = await CreateGetAllParametersResponseAsync();
                }
                else if (requestType == "GetGroupedParameters")
                {
                    // Payload is turned back into JSON and bound to the typed request. If the
                    // request has no Payload key, the indexer throws KeyNotFoundException, the
                    // outer catch logs it, and no response is written. A JSON null payload binds
                    // to null, so the defaults below give an empty id list and false.
                    string payloadJson = JsonConvert.SerializeObject(dict["Payload"]);
                    var request = JsonConvert.DeserializeObject<GetGroupedParametersRequest>(payloadJson);
                    var scheduleIds = request?.ScheduleIds ?? new List<string>();
                    bool includeAllParameters = request?.IncludeAllParameters ?? false;
                    response = await CreateGetGroupedParametersResponseAsync(scheduleIds, includeAllParameters);
                }
                else if (requestType == "GetBraledorDataOptions")
                {
                    response = await CreateGetBraledorDataOptionsResponseAsync();
                }
                else if (requestType == "CheckBraledorParameterExists")
                {
                    response = await CheckBraledorParameterExistsResponseAsync();
                }
                else if (requestType == "CreateBraledorParameter")
                {
                    string payloadJson = JsonConvert.SerializeObject(dict["Payload"]);
                    var request = JsonConvert.DeserializeObject<CreateBraledorParameterRequest>(payloadJson);
                    // Creating the parameter changes the model, so the whole builder runs inside
                    // the Revit event rather than on this task. Its own catch turns failures into
                    // a response.
                    response = await _revitEventHandler.RaiseAsync<CreateBraledorParameterResponse>(
                        app => CreateBraledorParameterResponse(app, request));
                }
                else if (requestType == "GetOpeningsCount")
                {
                    // Stub implementation
                    response = await _revitEventHandler.RaiseAsync<GetOpeningsCountResponse>(app =>
                    {
                        var doc = app.ActiveUIDocument?.Document;
                        if (doc == null)
                            return new GetOpeningsCountResponse
                            {
                                Success = false,
                                OpeningsCount = 0,
                                ErrorMessage = "No active document."
                            };
                        return new GetOpeningsCountResponse
                        {
                            Success = true,
                            OpeningsCount = 0,
                            ErrorMessage = string.Empty
                        };
                    });
                }
                else if (requestType == "Retrieve")
                {
                    // Stub implementation
                    response = await _revitEventHandler.RaiseAsync<RetrieveResponse>(app =>
                    {
                        return new RetrieveResponse
                        {
                            Success = true,
                            ErrorMessage = string.Empty
                        };
                    });
                }
                else if (requestType == "SavePreferences")
                {
                    // Stub implementation
                    response = await _revitEventHandler.RaiseAsync<SavePreferencesResponse>(app =>
                    {
                        return new SavePreferencesResponse
                        {
                            Success = true,
                            ErrorMessage = string.Empty
                        };
                    });
                }
                else if (requestType == "LoadPreferences")
                {
                    // Stub implementation
                    response = await _revitEventHandler.RaiseAsync<LoadPreferencesResponse>(app =>
                    {
                        return new LoadPreferencesResponse
                        {
                            Success = true,
                            Config = null,
                            ErrorMessage = string.Empty
                        };
                    });
                }
                else if (requestType == "GetProjectWarnings")
                {
                    try
                    {
                        // Unlike GetGroupedParameters, a missing Payload is replaced by an empty
                        // object. Binding then yields a request with no ProjectId, and the builder
                        // answers with a validation error rather than an exception.
                        string payloadJson = dict.ContainsKey("Payload") ? JsonConvert.SerializeObject(dict["Payload"]) : "{}";
                        var request = JsonConvert.DeserializeObject<GetProjectWarningsRequest>(payloadJson);
                        response = await CreateGetProjectWarningsResponseAsync(request);
                    }
                    catch (Exception ex)
                    {
                        // Binding failures are answered here with Success false, so this request
                        // type still gets a response file and not only a log entry.
                        LoggerService.LogException(ex);
                        response = new GetProjectWarningsResponse
                        {
                            Success = false,
                            Warning = new ProjectWarning(),
                            ErrorMessage = $"Failed to process GetProjectWarnings request: {ex.Message}"
                        };
                    }
                }
                else
                {
                    // Every other type goes to CreateEmptyResponse. It returns null for names it
                    // doesn't know, and a null response means no file is written.
                    response = CreateEmptyResponse(requestType);
                }

                // Write response file if we have a valid response and a dispatch correlation ID.
                if (response != null && !string.IsNullOrEmpty(requestId) && !string.IsNullOrEmpty(requestType))
                {
                    // For example, RequestType GetPhases and RequestId abc give
                    // GetPhases_abc_response.json. The id is part of the name, so each request
                    // gets its own file.
                    string responseFile = Path.Combine(_responseDirectory, $"{requestType}_{requestId}_response.json");
                    // RequestId is copied straight from the request file, so a value holding a
                    // separator or ".." could point outside this folder. This check keeps the
                    // response a direct child of the Responses folder.
                    if (!IsPathInsideDirectory(responseFile, _responseDirectory))
                    {
                        LoggerService.LogInfo($"IPC request {requestType} has an invalid RequestId; no response written.");
                        return;
                    }
                    // The write receives the token that Stop cancels, which ties response writes
                    // to the listener's lifetime.
                    await IpcUtilities.WriteJsonToFileAsync(response, responseFile, _jsonSettings, _cts.Token);
                }
            }
            catch (Exception ex)
            {
                // Parsing, routing and writing failures all end here. The request is logged and
                // left without a response.
                LoggerService.LogException(ex);
            }
        }

        /// <summary>
        /// Returns true only when the path, once made absolute, sits directly inside the directory.
        /// For example, RequestId x/y gives Responses/GetPhases_x/y_response.json. That path passes
        /// the prefix test, but its parent is Responses/GetPhases_x, so the second test rejects it.
        /// </summary>
        private static bool IsPathInsideDirectory(string path, string directory)
        {
            // The trailing separator is trimmed and exactly one is added back, so the prefix
            // always ends in a separator whatever form the directory string had. A sibling folder
            // such as ResponsesOld therefore can't pass the prefix test.
            string fullDirectory = Path.GetFullPath(directory)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            // Case is ignored, as Windows path lookups do. The directory name gets a separator
            // appended so it lines up with fullDirectory, which already ends in one.
            return fullPath.StartsWith(fullDirectory, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Path.GetDirectoryName(fullPath) + Path.DirectorySeparatorChar, fullDirectory, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checks whether the "Hardware Set" shared parameter from the Braledor shared parameter file
        /// exists in the active document, looked up by GUID.
        /// </summary>
        private async Task<CheckBraledorParameterExistsResponse> CheckBraledorParameterExistsResponseAsync()
        {
            try
            {
                bool exists = await _revitEventHandler.RaiseAsync<bool>(app =>
                {
                    var doc = app.ActiveUIDocument?.Document;
                    // Having no active document is answered as Exists false with Success true, not
                    // as an error.
                    if (doc == null)
                        return false;

                    Definition definition = null;
                    // The user's current shared-parameter file setting is saved so the finally
                    // block can put it back after the Braledor file has been read.
                    string originalSharedParametersFile = doc.Application.SharedParametersFilename;
                    try
                    {
                        // The application's shared-parameter file is pointed at the Braledor file
                        // only for as long as it takes to open it and find the definition.
                        doc.Application.SharedParametersFilename = Constants.BraledorParametersConfig;
                        DefinitionFile definitionFile = doc.Application.OpenSharedParameterFile();
                        // Takes the first group and, within it, the last definition whose name
                        // contains "Hardware Set". If no definition matches, Last throws
                        // InvalidOperationException.
                        definition = definitionFile.Groups.First().Definitions.Last(d => d.Name.Contains("Hardware Set"));
                    }
                    finally
                    {
                        // This runs even when opening or searching the file throws, so the user's
                        // setting is restored on every path past the save.
                        doc.Application.SharedParametersFilename = originalSharedParametersFile;
                    }

                    // Definitions read from a shared parameter file are ExternalDefinition, which
                    // carries the GUID used here. Matching by GUID means a parameter that only
                    // shares the name doesn't count.
                    var parameterElement = SharedParameterElement.Lookup(doc, ((ExternalDefinition)definition).GUID);
                    return parameterElement != null;
                });
                // Success true means the check ran, and Exists carries the answer.
                return new CheckBraledorParameterExistsResponse
                {
                    Success = true,
                    Exists = exists,
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                // Any exception reaching the await above becomes Success false with its message
                // passed back.
                LoggerService.LogException(ex);
                return new CheckBraledorParameterExistsResponse
                {
                    Success = false,
                    Exists = false,
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Binds the "Hardware Set" shared parameter to the door category of the active document.
        /// Runs on Revit's UI thread via RevitEventHandler.
        /// </summary>
        private CreateBraledorParameterResponse CreateBraledorParameterResponse(
            UIApplication app,
            CreateBraledorParameterRequest request)
        {
            try
            {
                var doc = app.ActiveUIDocument?.Document;
                // With no active document this is reported as a failure, whereas the existence
                // check treats the same case as "not existing".
                if (doc == null)
                    return new CreateBraledorParameterResponse { Success = false, ErrorMessage = "No active document." };

                SharedParameterElement parameterElement = null;
                RevitApp revitApp = doc.Application;
                // The setting is saved before ParameterService loads the file, so the finally
                // below restores the user's value whatever the loader leaves behind.
                string originalSharedParametersFile = revitApp.SharedParametersFilename;
                try
                {
                    DefinitionFile definitionFile = ParameterService.LoadSharedParametersFile(revitApp);
                    // The binding covers doors only: one category set holding OST_Doors is reused
                    // for every group's binding.
                    var doorsCategory = doc.Settings.Categories[BuiltInCategory.OST_Doors];
                    CategorySet categorySet = revitApp.Create.NewCategorySet();
                    categorySet.Insert(doorsCategory);

                    // Each group gets its own transaction, so a failure rolls back only that
                    // group's changes and the loop continues. parameterElement ends up holding the
                    // element found by the last group that reached the lookup.
                    foreach (DefinitionGroup group in definitionFile.Groups)
                    {
                        using (var transaction = new Transaction(doc))
                        {
                            try
                            {
                                // Revit requires an open transaction before parameter bindings or
                                // parameter settings can change.
                                transaction.Start("Adding Braledor Parameter");
                                // Picks the first definition in this group whose name contains
                                // "Hardware Set", or null when there is none.
                                Definition definition = group.Definitions.FirstOrDefault(d => d.Name.Contains("Hardware Set"));
                                InstanceBinding binding = revitApp.Create.NewInstanceBinding(categorySet);
                                // Insert is skipped when the definition is already bound, so
                                // repeating the request doesn't bind it again. The parameter is
                                // added as an instance parameter under the Text group.
                                if (!doc.ParameterBindings.Contains(definition))
                                    doc.ParameterBindings.Insert(definition, binding, GroupTypeId.Text);

                                if (definition is ExternalDefinition externalDefinition)
                                {
                                    parameterElement = SharedParameterElement.Lookup(doc, externalDefinition.GUID);
                                    // Turning on AllowVaryBetweenGroups lets instances of the same
                                    // group carry different values of this parameter.
                                    parameterElement.GetDefinition().SetAllowVaryBetweenGroups(doc, true);
                                }
                                transaction.Commit();
                            }
                            catch (Exception ex)
                            {
                                LoggerService.LogException(ex);
                                // Rolling back discards this group's binding and settings. The
                                // error is logged but not returned, so the response only reflects
                                // whether an element was found.
                                transaction.RollBack();
                            }
                        }
                    }
                }
                finally
                {
                    // Restores the saved filename even when loading the file or reading its groups
                    // throws.
                    revitApp.SharedParametersFilename = originalSharedParametersFile;
                }

                // Success depends only on whether a SharedParameterElement was found, not on every
                // group committing. Id is the element's ElementId as text, unlike the UniqueId
                // strings used by the other responses.
                return new CreateBraledorParameterResponse
                {
                    Success = parameterElement != null,
                    CreatedParameter = new RevitParameter
                    {
                        Id = parameterElement?.Id.ToString() ?? string.Empty,
                        Name = parameterElement?.GetDefinition()?.Name ?? string.Empty
                    },
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new CreateBraledorParameterResponse
                {
                    Success = false,
                    CreatedParameter = null,
                    ErrorMessage = ex.Message
                };
            }
        }

        private async Task<GetPhasesResponse> CreateGetPhasesResponseAsync()
        {
            try
            {
                // The collector runs inside the Revit event, where the model can be read, and the
                // list comes back through the awaited task.
                var phases = await _revitEventHandler.RaiseAsync<List<Braledor.Services.AdvancedRetrieve.DTOs.RevitPhase>>(app =>
                {
                    Document doc = app.ActiveUIDocument?.Document;
                    // UniqueId serves as the Id because it is a string that stays the same across
                    // sessions, unlike an ElementId. Phases keep the collector's order and are not
                    // sorted.
                    var allPhasesCollector = new FilteredElementCollector(doc).OfClass(typeof(Phase)).Cast<Phase>();
                    var allPhases = allPhasesCollector
                        .Select(p => new Braledor.Services.AdvancedRetrieve.DTOs.RevitPhase
                        {
                            Id = p.UniqueId,
                            Name = p.Name
                        })
                        .ToList();
                    return allPhases;
                });

                // A null list coming back from RaiseAsync is replaced by an empty one, so Phases
                // is never null on success.
                return new GetPhasesResponse
                {
                    Success = true,
                    Phases = phases ?? new List<Braledor.Services.AdvancedRetrieve.DTOs.RevitPhase>(),
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new GetPhasesResponse
                {
                    Success = false,
                    Phases = new List<Braledor.Services.AdvancedRetrieve.DTOs.RevitPhase>(),
                    ErrorMessage = ex.Message
                };
            }
        }

        private async Task<GetPhaseFiltersResponse> CreateGetPhaseFiltersResponseAsync()
        {
            try
            {
                var phaseFilters = await _revitEventHandler.RaiseAsync<List<Braledor.Services.AdvancedRetrieve.DTOs.RevitPhaseFilter>>(app =>
                {
                    Document doc = app.ActiveUIDocument?.Document;
                    // Uses the same pattern as phases: every PhaseFilter, keyed by UniqueId, in
                    // collector order.
                    var allPhaseFiltersCollector = new FilteredElementCollector(doc).OfClass(typeof(PhaseFilter)).Cast<PhaseFilter>();
                    var allPhaseFilters = allPhaseFiltersCollector
                        .Select(f => new Braledor.Services.AdvancedRetrieve.DTOs.RevitPhaseFilter
                        {
                            Id = f.UniqueId,
                            Name = f.Name
                        })
                        .ToList();
                    return allPhaseFilters;
                });

                return new GetPhaseFiltersResponse
                {
                    Success = true,
                    PhaseFilters = phaseFilters ?? new List<Braledor.Services.AdvancedRetrieve.DTOs.RevitPhaseFilter>(),
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new GetPhaseFiltersResponse
                {
                    Success = false,
                    PhaseFilters = new List<Braledor.Services.AdvancedRetrieve.DTOs.RevitPhaseFilter>(),
                    ErrorMessage = ex.Message
                };
            }
        }

        private async Task<GetSchedulesResponse> CreateGetSchedulesResponseAsync()
        {
            try
            {
                var groups = await _revitEventHandler.RaiseAsync<List<RevitScheduleGroup>>(app =>
                {
                    var doc = app.ActiveUIDocument?.Document;
                    // Without an active document the result is an empty list rather than the two
                    // named groups.
                    if (doc == null)
                        return new List<RevitScheduleGroup>();

                    var allSchedulesCollector = new FilteredElementCollector(doc)
                        .OfClass(typeof(ViewSchedule))
                        .Cast<ViewSchedule>();
                    // Keeps door schedules only and leaves out key schedules and view templates.
                    // Comparing CategoryId with an ElementId built from OST_Doors matches the
                    // built-in door category.
                    var allSchedules = allSchedulesCollector
                        .Where(s =>
                            s.Definition.CategoryId == new ElementId(BuiltInCategory.OST_Doors) &&
                            !s.Definition.IsKeySchedule &&
                            !s.IsTemplate)
                        .ToList();

                    var sheetInstancesCollector = new FilteredElementCollector(doc)
                        .OfClass(typeof(ScheduleSheetInstance))
                        .Cast<ScheduleSheetInstance>()
                        .ToList();

                    // A schedule placed on several sheets has several instances. The set collapses
                    // them into one entry, and membership in it decides IsOnSheet.
                    var scheduleIdsOnSheets = new HashSet<ElementId>(
                        sheetInstancesCollector.Select(ssi => ssi.ScheduleId)
                    );

                    // Each list is sorted by name on its own. For example, door schedules A, B and
                    // C with only B placed give Schedules on Sheets [B] and Schedules not on
                    // Sheets [A, C].
                    var schedulesOnSheets = allSchedules
                        .Where(s => scheduleIdsOnSheets.Contains(s.Id))
                        .Select(s => new Braledor.Services.AdvancedRetrieve.DTOs.RevitSchedule
                        {
                            Id = s.UniqueId,
                            Name = s.Name,
                            IsOnSheet = true
                        })
                        .OrderBy(s => s.Name)
                        .ToList();

                    var schedulesNotOnSheets = allSchedules
                        .Where(s => !scheduleIdsOnSheets.Contains(s.Id))
                        .Select(s => new Braledor.Services.AdvancedRetrieve.DTOs.RevitSchedule
                        {
                            Id = s.UniqueId,
                            Name = s.Name,
                            IsOnSheet = false
                        })
                        .OrderBy(s => s.Name)
                        .ToList();

                    // Both groups are always returned, in this order and with these names, even
                    // when one of them is empty.
                    return new List<RevitScheduleGroup>
                    {
                        new RevitScheduleGroup
                        {
                            GroupName = "Schedules on Sheets",
                            Schedules = schedulesOnSheets
                        },
                        new RevitScheduleGroup
                        {
                            GroupName = "Schedules not on Sheets",
                            Schedules = schedulesNotOnSheets
                        }
                    };
                });

                return new GetSchedulesResponse
                {
                    Success = true,
                    ScheduleGroups = groups ?? new List<RevitScheduleGroup>(),
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new GetSchedulesResponse
                {
                    Success = false,
                    ScheduleGroups = new List<RevitScheduleGroup>(),
                    ErrorMessage = ex.Message
                };
            }
        }

        private async Task<GetAllParametersResponse> CreateGetAllParametersResponseAsync()
        {
            try
            {
                var parameters = await _revitEventHandler.RaiseAsync<List<RevitParameter>>(app =>
                {
                    var doc = app.ActiveUIDocument?.Document;
                    // With no active document the list is empty and the response still reports
                    // Success true.
                    if (doc == null)
                        return new List<RevitParameter>();

                    // The service returns pairs. Item1 supplies the UniqueId used as Id and Item2
                    // the displayed name, in the order the service yields them.
                    var modelParameters = ParameterService.GetAllDoorInstanceParameters(doc);

                    var allParams = modelParameters
                        .Select(p => new RevitParameter
                        {
                            Id = p.Item1.UniqueId,
                            Name = p.Item2
                        })
                        .ToList();

                    return allParams;
                });

                return new GetAllParametersResponse
                {
                    Success = true,
                    Parameters = parameters ?? new List<RevitParameter>(),
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);

                return new GetAllParametersResponse
                {
                    Success = false,
                    Parameters = new List<RevitParameter>(),
                    ErrorMessage = ex.Message
                };
            }
        }

        private async Task<GetGroupedParametersResponse> CreateGetGroupedParametersResponseAsync(
            List<string> scheduleIds,
            bool includeAllParameters)
        {
            try
            {
                var parameterGroups = await _revitEventHandler.RaiseAsync<List<RevitParameterGroup>>(app =>
                {
                    var doc = app.ActiveUIDocument?.Document;
                    if (doc == null)
                        return new List<RevitParameterGroup>();

                    var groups = new List<RevitParameterGroup>();
                    // A null or empty ScheduleIds list yields no groups, which still counts as
                    // success.
                    if (scheduleIds != null && scheduleIds.Count > 0)
                    {
                        foreach (var scheduleId in scheduleIds)
                        {
                            // The ids are the UniqueId strings that GetSchedules hands out, and
                            // GetElement's string overload resolves UniqueIds. Ids that don't
                            // resolve, or that name something other than a ViewSchedule, are
                            // skipped without notice.
                            var schedule = doc.GetElement(scheduleId) as ViewSchedule;
                            if (schedule == null) continue;
                            // The service splits the schedule's instance parameters into visible
                            // and not visible. Each resulting parameter is tagged with the
                            // schedule id it came from.
                            var (visibleParams, notVisibleParams) = ParameterService.GetScheduleInstanceParametersGrouped(schedule, doc);

                            // There is one group per schedule, named after the schedule, in the
                            // order the ids were sent. The same id sent twice yields two groups.
                            groups.Add(new RevitParameterGroup
                            {
                                GroupName = schedule.Name,
                                VisibleParameters = visibleParams.Select(p => new RevitParameter { Id = p.Item1.UniqueId, Name = p.Item2, ScheduleId = scheduleId }).ToList(),
                                NotVisibleParameters = notVisibleParams.Select(p => new RevitParameter { Id = p.Item1.UniqueId, Name = p.Item2, ScheduleId = scheduleId }).ToList()
                            });
                        }
                    }
                    return groups;
                });
                return new GetGroupedParametersResponse
                {
                    Success = true,
                    ParameterGroups = parameterGroups ?? new List<RevitParameterGroup>(),
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new GetGroupedParametersResponse
                {
                    Success = false,
                    ParameterGroups = new List<RevitParameterGroup>(),
                    ErrorMessage = ex.Message
                };
            }
        }

        private async Task<GetBraledorDataOptionsResponse> CreateGetBraledorDataOptionsResponseAsync()
        {
            try
            {
                // The catalog is built from fixed data without touching the Revit model, so it
                // doesn't go through RevitEventHandler. The ids hw1 to hw15 are unique across all
                // categories, so an option can be named by id alone. The name Electrified appears
                // twice, as hw10 and hw14.
                var dataCategories = new List<BraledorDataCategory>();
                // Only this category sets IsPredefined; the others leave it at its default.
                dataCategories.Add(new BraledorDataCategory { Name = "ZENVATRO Hardware Set Number", IsPredefined = true, Options = new List<BraledorDataOption> { new BraledorDataOption { Id = "hw1", Name = "ZENVATRO Hardware Set Number" } } });
                dataCategories.Add(new BraledorDataCategory { Name = "ZENVATRO Hardware Products", Options = new List<BraledorDataOption> { new BraledorDataOption { Id = "hw2", Name = "Quantity" }, new BraledorDataOption { Id = "hw3", Name = "Unit of Measure" }, new BraledorDataOption { Id = "hw4", Name = "Description" }, new BraledorDataOption { Id = "hw5", Name = "Catalog Number" }, new BraledorDataOption { Id = "hw6", Name = "Manufacture Finish" }, new BraledorDataOption { Id = "hw7", Name = "Manufacturer" }, new BraledorDataOption { Id = "hw8", Name = "Product Notes" }, new BraledorDataOption { Id = "hw9", Name = "Category" }, new BraledorDataOption { Id = "hw10", Name = "Electrified" }, new BraledorDataOption { Id = "hw11", Name = "DHI Sequence" } } });
                dataCategories.Add(new BraledorDataCategory { Name = "ZENVATRO Hardware Notes", Options = new List<BraledorDataOption> { new BraledorDataOption { Id = "hw12", Name = "Hardware Set Notes" }, new BraledorDataOption { Id = "hw13", Name = "Operational Description" } } });
                dataCategories.Add(new BraledorDataCategory { Name = "ZENVATRO Hardware Elec.", Options = new List<BraledorDataOption> { new BraledorDataOption { Id = "hw14", Name = "Electrified" } } });
                dataCategories.Add(new BraledorDataCategory { Name = "ZENVATRO Door Hyperlink", Options = new List<BraledorDataOption> { new BraledorDataOption { Id = "hw15", Name = "ZENVATRO Door Hyperlink" } } });

                return new GetBraledorDataOptionsResponse
                {
                    Success = true,
                    DataCategories = dataCategories,
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new GetBraledorDataOptionsResponse
                {
                    Success = false,
                    DataCategories = new List<BraledorDataCategory>(),
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Creates a GetProjectWarningsResponse based on the provided request.
        /// Compares the date of the latest retrieval file of the project with the date of its latest shared Revit export
        /// and sets WarningType based on the comparison result.
        /// </summary>
        /// <param name="request">The request containing the project id</param>
        /// <returns>A task that returns the response with warning information</returns>
        private async Task<GetProjectWarningsResponse> CreateGetProjectWarningsResponseAsync(GetProjectWarningsRequest request)
        {
            try
            {
                // A missing request or an empty ProjectId is a validation failure, reported with
                // Success false rather than thrown.
                if (request == null || string.IsNullOrEmpty(request.ProjectId))
                {
                    LoggerService.LogInfo("GetProjectWarnings: Invalid request - ProjectId is null or empty");
                    return new GetProjectWarningsResponse
                    {
                        Success = false,
                        Warning = new ProjectWarning(),
                        ErrorMessage = "ProjectId is required"
                    };
                }

                // ProjectId arrives as a string but the service takes an integer. A value like
                // "12a" is rejected, while "0012" parses to 12.
                if (!int.TryParse(request.ProjectId, out int projectId))
                {
                    LoggerService.LogInfo($"GetProjectWarnings: Invalid ProjectId format: {request.ProjectId}");
                    return new GetProjectWarningsResponse
                    {
                        Success = false,
                        Warning = new ProjectWarning(),
                        ErrorMessage = "ProjectId must be a valid integer"
                    };
                }

                LoggerService.LogInfo($"GetProjectWarnings: Processing request for ProjectId: {projectId}");

                // With no retrieval files there is nothing to compare, so NoDataAvailable is
                // returned with Success true.
                var retriavalFiles = _braledorService.GetRevitRetrievalFiles(projectId);
                if (retriavalFiles == null || !retriavalFiles.Any())
                {
                    LoggerService.LogInfo($"GetProjectWarnings: No retrieval files found for ProjectId: {projectId}");
                    return new GetProjectWarningsResponse
                    {
                        Success = true,
                        Warning = new ProjectWarning { WarningType = ProjectWarningType.NoDataAvailable },
                        ErrorMessage = string.Empty
                    };
                }

                // Sorting by CreatedOn and taking the last entry gives the newest retrieval date.
                var latestDataProvidedDate = retriavalFiles.OrderBy(item => item.CreatedOn).LastOrDefault()?.CreatedOn;
                LoggerService.LogInfo($"GetProjectWarnings: Latest data provided date: {latestDataProvidedDate}");
                // Names are matched from their start: Revit or revit, optional digits, an
                // underscore, then Export or export. So Revit_Export_A.ifc and revit12_export
                // match, while My_Revit_Export does not.
                var regex = new Regex(@"^[R,r]evit\d*\d*_[E,e]xport");
                // If GetPublicFiles returns null, the null-conditional chain stops and
                // lastSharedDate is null. It is also null when no file matches, and both checks
                // below then return false, which gives no warning.
                var lastSharedDate = _braledorService.GetPublicFiles(projectId)
                    ?.Where(f => f != null && !string.IsNullOrEmpty(f.Name) && regex.IsMatch(f.Name))
                    .OrderBy(@file => @file.CreatedOn)
                    .LastOrDefault()?.CreatedOn;
                LoggerService.LogInfo($"GetProjectWarnings: Last shared date: {lastSharedDate}");

                // A shared export newer than the newest retrieval is checked first. For example, a
                // retrieval on day 5 and an export on day 10 give DataUnderReview.
                if (IsOlder(latestDataProvidedDate, lastSharedDate))
                {
                    LoggerService.LogInfo($"GetProjectWarnings: Data under review warning");
                    return new GetProjectWarningsResponse
                    {
                        Success = true,
                        Warning = new ProjectWarning
                        {
                            WarningType = ProjectWarningType.DataUnderReview,
                            LastSharedDate = lastSharedDate,
                            InitialProvidedDate = latestDataProvidedDate
                        },
                        ErrorMessage = string.Empty
                    };
                }

                // This is reached only when the export isn't newer, so it flags a retrieval more
                // than 14 days after the last export. A retrieval on day 20 and an export on day 1
                // differ by 19 days and give DataOutOfDate, while day 10 against day 1 gives None.
                if (IsDifferenceMoreThan14Days(latestDataProvidedDate, lastSharedDate))
                {
                    LoggerService.LogInfo("GetProjectWarnings: Data out of date warning");
                    return new GetProjectWarningsResponse
                    {
                        Success = true,
                        Warning = new ProjectWarning
                        {
                            WarningType = ProjectWarningType.DataOutOfDate,
                            LastSharedDate = lastSharedDate,
                            InitialProvidedDate = latestDataProvidedDate
                        },
                        ErrorMessage = string.Empty
                    };
                }

                LoggerService.LogInfo($"GetProjectWarnings: No warning");

                return new GetProjectWarningsResponse
                {
                    Success = true,
                    Warning = new ProjectWarning { WarningType = ProjectWarningType.None },
                    ErrorMessage = string.Empty
                };
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                return new GetProjectWarningsResponse
                {
                    Success = false,
                    Warning = new ProjectWarning(),
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Compares two nullable DateTime values and returns true if the difference is more than 14 days.
        /// </summary>
        /// <param name="date1">First date to compare</param>
        /// <param name="date2">Second date to compare</param>
        /// <returns>True if the difference is more than 14 days, false otherwise (also false if either date is null)</returns>
        private bool IsDifferenceMoreThan14Days(DateTime? date1, DateTime? date2)
        {
            if (date1 == null || date2 == null)
            {
                return false;
            }

            // TotalDays keeps fractions and the sign is dropped, so argument order doesn't matter.
            // Exactly 14 days gives false, while 14 days and one hour gives about 14.04 and true.
            var difference = Math.Abs((date1.Value - date2.Value).TotalDays);
            return difference > 14;
        }

        /// <summary>
        /// Compares two nullable DateTime values and returns true if date2 is more recent than date1.
        /// </summary>
        /// <param name="date1">First date to compare</param>
        /// <param name="date2">Second date to compare</param>
        /// <returns>True if date1 is earlier than date2, false otherwise (also false if either date is null)</returns>
        private bool IsOlder(DateTime? date1, DateTime? date2)
        {
            if (date1 == null || date2 == null)
            {
                return false;
            }

            // Equal dates give false, so a retrieval and an export created at the same instant
            // produce no DataUnderReview warning.
            return date1.Value < date2.Value;
        }

        /// <summary>
        /// Handles request types the dispatcher doesn't match itself. GetProjects is the only case
        /// that reads data, the other listed names get fixed answers, and unknown names get null,
        /// which suppresses the response file.
        /// </summary>
        private object CreateEmptyResponse(string requestType)
        {
            switch (requestType)
            {
                case "GetProjects":
                    // Called directly on this task, not through RevitEventHandler, because the
                    // projects come from IBraledorService rather than the model. A null result
                    // gives an empty project list with Success true.
                    var projects = _braledorService.GetProjects();
                    var braledorProjects = new List<Braledor.Services.AdvancedRetrieve.DTOs.BraledorProject>();
                    if (projects != null)
                    {
                        foreach (var project in projects)
                        {
                            // Project ids are turned into strings to match the string Ids used in
                            // the other responses.
                            braledorProjects.Add(new Braledor.Services.AdvancedRetrieve.DTOs.BraledorProject
                            {
                                Id = project.Id.ToString(),
                                Name = project.Name
                            });
                        }
                    }
                    return new GetProjectsResponse
                    {
                        Success = true,
                        Projects = braledorProjects,
                        LastSelectedProjectId = string.Empty,
                        ErrorMessage = string.Empty
                    };
                case "CheckSchedulesExist":
                    return new CheckSchedulesExistResponse
                    {
                        Success = true,
                        MultiRetrieveScheduleExists = true,
                        StaticScheduleExists = false,
                        ErrorMessage = string.Empty
                    };
                case "GetGroupedParameters":
                    return new GetGroupedParametersResponse
                    {
                        Success = true,
                        ParameterGroups = new List<RevitParameterGroup>(),
                        ErrorMessage = string.Empty
                    };
                case "GetBraledorDataOptions":
                    return new GetBraledorDataOptionsResponse
                    {
                        Success = true,
                        DataCategories = new List<BraledorDataCategory>(),
                        ErrorMessage = string.Empty
                    };
                case "CheckBraledorParameterExists":
                    return new CheckBraledorParameterExistsResponse
                    {
                        Success = true,
                        Exists = false,
                        ErrorMessage = string.Empty
                    };
                case "CreateBraledorParameter":
                    return new CreateBraledorParameterResponse
                    {
                        Success = true,
                        CreatedParameter = new RevitParameter(),
                        ErrorMessage = string.Empty
                    };
                case "GetOpeningsCount":
                    return new GetOpeningsCountResponse
                    {
                        Success = true,
                        OpeningsCount = 0,
                        ErrorMessage = string.Empty
                    };
                case "Retrieve":
                    return new RetrieveResponse
                    {
                        Success = true,
                        ErrorMessage = string.Empty
                    };
                case "SavePreferences":
                    return new SavePreferencesResponse
                    {
                        Success = true,
                        ErrorMessage = string.Empty
                    };
                case "LoadPreferences":
                    return new LoadPreferencesResponse
                    {
                        Success = true,
                        Config = null,
                        ErrorMessage = string.Empty
                    };
                case "GetSettings":
                    return new GetSettingsResponse
                    {
                        Success = true,
                        Settings = null,
                        ErrorMessage = string.Empty
                    };
                case "SaveSettings":
                    return new SaveSettingsResponse
                    {
                        Success = true,
                        ErrorMessage = string.Empty
                    };
                case "GetProjectWarnings":
                    return new GetProjectWarningsResponse
                    {
                        Success = true,
                        Warning = new ProjectWarning { WarningType = ProjectWarningType.None },
                        ErrorMessage = string.Empty
                    };
                default:
                    return null;
            }
        }

        /// <summary>
        /// Suppressing finalization skips the later Dispose(false) pass once managed resources have
        /// been released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed flag makes repeated calls do nothing. Dispose releases the token source
        /// without cancelling it; cancellation happens only in Stop.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (disposing)
            {
                _watcher?.Dispose();
                _cts?.Dispose();
            }
            _disposed = true;
        }

        /// <summary>
        /// This runs only if Dispose was never called. It passes false, so the watcher and token
        /// source are left alone on the finalizer thread.
        /// </summary>
        ~IpcRequestListener()
        {
            Dispose(false);
        }
    }
}
