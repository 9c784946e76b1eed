/*
 * Runs an advanced retrieve against the active Revit document. ProcessRetrieveRequest logs the
 * request options as a JSON metric, then runs the static key schedule step, the multi retrieve
 * door schedule step and the openings step, in that order, against one shared RetrieveResult. Each
 * step reads its own flags from AdvancedRetrieveConfig, opens its own transactions and records
 * problems as strings in result.Failures instead of throwing, so a failed step does not stop the
 * next. The static and openings steps both parse the newest retrieval file from _braledorService
 * with ExcelServiceReader into hardware set and door models.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using Braledor.Services.AdvancedRetrieve.DTOs;
using ZenvatroPlugin.Application.API.Abstract.Services;
using SyvoVex.External.Interfaces;
using SyvoVex.Models;
using SyvoVex.Models.AdvRetrieve;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Classes.Extensions;
using SyvoVex.Views.Models.StaticSchedule.Commands;
using SyvoVex.Services.Common;
using SyvoVex.Views.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SyvoVex.External.Services
{
    /// <summary>
    /// Keeps no state beyond the injected services, so one instance can serve repeated requests;
    /// every call builds a fresh RetrieveResult and passes it through the private steps.
    /// </summary>
    public class RetrieveService : IRetrieveService
    {
        private readonly IRevitDocumentService _documentService;
        private readonly IRevitParameterService _parameterService;
        /// <summary>
        /// Used only by the static schedule step, to look up and delete existing key schedules
        /// before one is found or created.
        /// </summary>
        private readonly IRevitScheduleService _scheduleService;
        private readonly IRevitPhaseService _phaseService;
        /// <summary>
        /// Supplies the metric sink as well as the retrieval files and product parsing that the
        /// static and openings steps rely on.
        /// </summary>
        private readonly IBraledorService _braledorService;

        public RetrieveService(
            IRevitDocumentService documentService,
            IRevitParameterService parameterService,
            IRevitScheduleService scheduleService,
            IRevitPhaseService phaseService,
            IBraledorService braledorService)
        {
            _documentService = documentService;
            _parameterService = parameterService;
            _scheduleService = scheduleService;
            _phaseService = phaseService;
            _braledorService = braledorService;
        }

        /// <summary>
        /// Returns a failure response with no metrics when no document is active. Otherwise all
        /// three steps run, because each catches its own exceptions. The outer catch only sees
        /// errors raised outside the steps, such as in config access or metric logging. It reports
        /// them as a single failure.
        /// </summary>
        public RetrieveResponse ProcessRetrieveRequest(UIApplication app, RetrieveRequest request)
        {
            try
            {
                // ActiveUIDocument is null when no project is open, and the null-conditional keeps
                // this line from throwing in that case.
                var doc = app.ActiveUIDocument?.Document;
                if (doc == null)
                {
                    return new RetrieveResponse
                    {
                        Success = false,
                        ErrorMessage = "No active document."
                    };
                }

                var config = request.Config;
                // Every option is read with null-conditional access, so a partly filled config
                // still produces a metric. Missing sections serialize as nulls and a missing
                // schedule id list as 0. Selected option ids are joined by semicolons, so options
                // hw2 and hw14 give "hw2;hw14". A project id that does not parse as a long is sent
                // as 0 instead of failing the request.
                _braledorService.LogMetric(new BaseMetricLogItemViewModel()
                {
                    MetricDescription = "Advanced Retrieve Config Used",
                    MetricValue = JsonConvert.SerializeObject(new
                    {
                        StaticScheduleEnabled = config.Options?.StaticSchedule,
                        MultiRetrieveEnabled = config.Options?.MultiRetrieve,
                        SingleRetrieveEnabled = config.Options?.SingleRetrieve,
                        SelectedMultiRetrieveSchedule = config.MultiRetrieveSchedule?.ScheduleName,
                        MultiRetrieveUpdatePreviousSchedule = config.MultiRetrieveSchedule?.UpdatePreviouslyCreated,
                        MultiRetrieveScheduleIds = config.MultiRetrieveSchedule?.SelectedScheduleIds?.Count ?? 0,
                        MultiRetrievePhase = config.MultiRetrieveSchedule?.PhaseId,
                        MultiRetrievePhaseFilter = config.MultiRetrieveSchedule?.PhaseFilterId,
                        StaticScheduleName = config.StaticSchedule?.ScheduleName,
                        StaticScheduleParameterName = config.StaticSchedule?.ParameterName,
                        StaticScheduleUpdatePreviouslyCreated = config.StaticSchedule?.UpdatePreviouslyCreated,
                        SelectedSingleRetrieveParameter = config.SingleRetrieveData?.SelectedParameter?.Name,
                        SelectedMultiRetrieveDetailLevel = config.MultiRetrieveData?.DetailLevel.ToString(),
                        SelectedMultiRetrieveParameters = config.MultiRetrieveData?.SelectedOptions == null ? string.Empty : string.Join(";", config.MultiRetrieveData?.SelectedOptions.Select(o => o.Id)),
                    }),
                    ProjectId = long.TryParse(config?.BraledorProjectId, out var BraledorProjectId) ? BraledorProjectId : 0,
                });

                // Shared accumulator: each step adds counts and failure strings to it, and both
                // the completion metric and the response are derived from it.
                var result = new RetrieveResult();
                LoggerService.LogInfo($"Starting retrieve operation for project: {config.BraledorProjectName}");

                // Order matters. The static step creates or renames the door key schedule. The
                // openings step later searches the document's door key schedules, so it can pick
                // up what the static step has just made.
                ProcessStaticSchedule(app, doc, config, result);
                ProcessMultiRetrieve(app, doc, config, result);
                ProcessOpeningsSimpleRetrieve(app, doc, config, result);

                // Logged after all steps, including when some of them recorded failures, so the
                // metric reflects partial results.
                _braledorService.LogMetric(new BaseMetricLogItemViewModel()
                {
                    MetricDescription = "Advanced Retrieve Complete",
                    MetricValue = JsonConvert.SerializeObject(new
                    {
                        HardwareSetsRetrieved = result.HardwareSetsRetrieved,
                        OpeningsUpdated = result.OpeningsUpdated,
                        HardwareSetSchedulesCreated = result.HardwareSetSchedulesCreated,
                        HardwareSetSchedulesUpdated = result.HardwareSetSchedulesUpdated,
                        MultiRetrieveSchedulesCreated = result.MultiRetrieveSchedulesCreated,
                        MultiRetrieveSchedulesUpdated = result.MultiRetrieveSchedulesUpdated,
                        ElectrifiedHardwareSets = result.ElectrifiedHardwareSets,
                        FailureCount = result.Failures?.Count ?? 0,
                    }),
                    ProjectId = long.TryParse(config.BraledorProjectId, out var itemProjectId) ? itemProjectId : 0,
                });

                // Success depends only on the failure list, so a run that changed nothing but
                // recorded no failure still succeeds. Failures are joined with "; ", so failures A
                // and B give "A; B".
                return new RetrieveResponse
                {
                    Success = result.Failures.Count == 0,
                    Result = result,
                    ErrorMessage = result.Failures.Count > 0
                    ? string.Join("; ", result.Failures)
                    : string.Empty
                };
            }
            catch (Exception ex)
            {
                // The exception message becomes both the only failure and the ErrorMessage, so
                // callers that read either one see it.
                LoggerService.LogException(ex);
                return new RetrieveResponse
                {
                    Success = false,
                    Result = new RetrieveResult
                    {
                        Failures = new List<string> { ex.Message }
                    },
                    ErrorMessage = ex.Message
                };
            }
        }

        #region Povene Logic In Plugin

        /// <summary>
        /// Creates one new door schedule, or adds the selected parameters to each chosen existing
        /// schedule, depending on UpdatePreviouslyCreated. Creation and the phase settings happen
        /// inside this method's own transaction. Parameters are added afterwards through
        /// _parameterService using the schedule's unique id, and the last schedule that received
        /// parameters becomes the active view.
        /// </summary>
        private void ProcessMultiRetrieve(UIApplication app, Document doc, AdvancedRetrieveConfig config, RetrieveResult result)
        {
            try
            {
                LoggerService.LogInfo("Processing Multi Retrieve...");

                // Only the MultiRetrieve flag gates this step. config.Options and
                // config.MultiRetrieveSchedule must be non-null, otherwise the outer catch records
                // the error.
                if (!config.Options.MultiRetrieve)
                {
                    LoggerService.LogInfo("Multi Retrieve configuration is not enabled.");
                    return;
                }

                var selectedScheduleIds = config.MultiRetrieveSchedule.SelectedScheduleIds;
                // Update mode needs at least one target schedule. Create mode ignores the
                // selection, so an empty or null list is a failure only when updating.
                if (config.MultiRetrieveSchedule.UpdatePreviouslyCreated && (selectedScheduleIds == null || selectedScheduleIds.Count == 0))
                {
                    result.Failures.Add("No schedules selected for Multi Retrieve.");
                    return;
                }

                Phase selectedPhase = null;
                PhaseFilter selectedPhaseFilter = null;

                // PhaseId and PhaseFilterId go through the string overload of GetElement, which
                // takes a unique id. An unknown id, or an element of another class, gives null,
                // and that setting is then skipped.
                if (!string.IsNullOrEmpty(config.MultiRetrieveSchedule.PhaseId))
                {
                    selectedPhase = doc.GetElement(config.MultiRetrieveSchedule.PhaseId) as Phase;
                }

                if (!string.IsNullOrEmpty(config.MultiRetrieveSchedule.PhaseFilterId))
                {
                    selectedPhaseFilter = doc.GetElement(config.MultiRetrieveSchedule.PhaseFilterId) as PhaseFilter;
                }

                if (!config.MultiRetrieveSchedule.UpdatePreviouslyCreated)
                {
                    // Set inside the transaction and read after it. It stays empty when creation
                    // fails and rolls back, which skips the parameter step below.
                    string scheduleUniqueId = string.Empty;
                    using (Transaction trans = new Transaction(doc, "Create Door Schedule"))
                    {
                        try
                        {
                            trans.Start();

                            // Creates a regular schedule, not a key schedule, over the Doors
                            // category. Its name falls back to a fixed default when none is
                            // configured.
                            ViewSchedule newSchedule = ViewSchedule.CreateSchedule(doc, new ElementId(BuiltInCategory.OST_Doors));
                            string scheduleName = config.MultiRetrieveSchedule.ScheduleName;
                            if (string.IsNullOrEmpty(scheduleName))
                            {
                                scheduleName = "DOORS - BRALEDOR";
                            }
                            // Revit rejects a name already used by another view. That lands in the
                            // catch below and rolls the new schedule back.
                            newSchedule.Name = scheduleName;

                            // Add the mark, height and width fields if they exist
                            SchedulableField zenvatroParamField = null;
                            SchedulableField zenvatroPeakParamField = null;
                            SchedulableField zenvatroOffpeakParamField = null;

                            // Scans the schedulable fields for the built-in mark, height and width
                            // parameters, matching by ParameterId. Fields matching none of them
                            // are ignored, and any of the three that is missing is simply left
                            // out.
                            var schedulableFields = newSchedule.Definition.GetSchedulableFields();
                            foreach (var field in schedulableFields)
                            {
                                if (field.GetName(doc).Contains("ZENVATRO"))
                                {
                                    ParameterElement paramElem = doc.GetElement(field.ParameterId) as ParameterElement;
                                    if (paramElem != null)
                                    {
                                        InternalDefinition def = paramElem.GetDefinition();
                                    }
                                }
                                if (field.ParameterId == new ElementId(BuiltInParameter.ALL_MODEL_MARK))
                                {
                                    zenvatroParamField = field;
                                }
                                else if (field.ParameterId == new ElementId(BuiltInParameter.FAMILY_HEIGHT_PARAM))
                                {
                                    zenvatroPeakParamField = field;
                                }
                                else if (field.ParameterId == new ElementId(BuiltInParameter.FAMILY_WIDTH_PARAM))
                                {
                                    zenvatroOffpeakParamField = field;
                                }
                            }

                            // Fields are added after the scan, so the column order is always mark,
                            // height, width, whatever order GetSchedulableFields returns.
                            if (zenvatroParamField != null) newSchedule.Definition.AddField(zenvatroParamField);
                            if (zenvatroPeakParamField != null) newSchedule.Definition.AddField(zenvatroPeakParamField);
                            if (zenvatroOffpeakParamField != null) newSchedule.Definition.AddField(zenvatroOffpeakParamField);

                            // Set phase and phase filter if available
                            if (selectedPhase != null)
                            {
                                // The view may not expose this parameter, in which case the
                                // schedule keeps its default phase.
                                Parameter phaseParam = newSchedule.get_Parameter(BuiltInParameter.VIEW_PHASE);
                                if (phaseParam != null)
                                {
                                    phaseParam.Set(selectedPhase.Id);
                                }
                            }

                            if (selectedPhaseFilter != null)
                            {
                                Parameter phaseFilterParam = newSchedule.get_Parameter(BuiltInParameter.VIEW_PHASE_FILTER);
                                if (phaseFilterParam != null)
                                {
                                    phaseFilterParam.Set(selectedPhaseFilter.Id);
                                }
                            }

                            // Read before Commit. The unique id is how the parameter service and
                            // GetElement find this schedule after the transaction ends.
                            scheduleUniqueId = newSchedule.UniqueId;
                            trans.Commit();
                            // Counted only after a successful commit; an exception before this
                            // point goes to the catch and skips the count.
                            result.MultiRetrieveSchedulesCreated++;
                            LoggerService.LogInfo($"Created new door schedule: {scheduleName}");
                        }
                        catch (Exception ex)
                        {
                            // HasStarted guards the rollback in case Start itself threw. The
                            // failure is recorded and the method continues with an empty unique
                            // id.
                            if (trans.HasStarted()) trans.RollBack();
                            LoggerService.LogException(ex);
                            result.Failures.Add($"Error creating door schedule: {ex.Message}");
                        }
                    }

                    if (!string.IsNullOrEmpty(scheduleUniqueId))
                    {
                        // Runs after the schedule is committed, outside the transaction above. The
                        // returned list is treated as the parameters actually added, and the
                        // schedule is opened as the active view only when that list is non-empty.
                        var clearedParamSchedule = _parameterService.AddParametersToSchedule(app, doc, scheduleUniqueId, config.MultiRetrieveData.SelectedOptions);

                        if (clearedParamSchedule != null && clearedParamSchedule.Count > 0)
                        {
                            LoggerService.LogInfo($"Added parameters to new schedule: {string.Join(", ", clearedParamSchedule.Select(p => p.Name))}");
                            if (doc.GetElement(scheduleUniqueId) is ViewSchedule openSchedule)
                            {
                                app.ActiveUIDocument.ActiveView = openSchedule;
                                LoggerService.LogInfo($"Opened new schedule: {openSchedule.Name}");
                            }
                        }
                        else
                        {
                            LoggerService.LogInfo("No parameters were added to the new schedule.");
                        }
                    }

                }
                else
                {
                    // Each selected id is handled on its own. A missing or non-schedule element
                    // adds a failure and the loop moves on, so one bad id does not block the
                    // others.
                    foreach (var scheduleId in selectedScheduleIds)
                    {
                        var existingSchedule = doc.GetElement(scheduleId) as ViewSchedule;
                        if (existingSchedule == null)
                        {
                            result.Failures.Add($"Schedule with ID {scheduleId} not found.");
                            continue;
                        }

                        // Passes the same unique id string that found the schedule. A non-empty
                        // return counts as an update and switches the active view, so with several
                        // schedules the last updated one is left showing.
                        var updatedParamSchedule = _parameterService.AddParametersToSchedule(app, doc, scheduleId, config.MultiRetrieveData.SelectedOptions);

                        if (updatedParamSchedule != null && updatedParamSchedule.Count > 0)
                        {
                            result.MultiRetrieveSchedulesUpdated++;
                            if (existingSchedule != null)
                            {
                                app.ActiveUIDocument.ActiveView = existingSchedule;
                                LoggerService.LogInfo($"Opened existing schedule: {existingSchedule.Name}");
                            }

                            LoggerService.LogInfo($"Added parameters to existing schedule: {string.Join(", ", updatedParamSchedule.Select(p => p.Name))}");
                        }
                        else
                        {
                            LoggerService.LogInfo("No parameters were added to the existing schedule.");
                        }
                    }
                }

                // Logged even when individual schedules failed, since those failures are only
                // collected in result.
                LoggerService.LogInfo("Multi Retrieve completed successfully.");
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                result.Failures.Add($"Error in Multi Retrieve: {ex.Message}");
            }
        }


        /// <summary>
        /// Builds or reuses the door key schedule that holds one row per hardware set. Existing key
        /// schedules are first consulted and cleared through _scheduleService. A key schedule is
        /// then found by name or created in a transaction, and the selected parameters are added to
        /// it. AddHardwareSetValuesToKeySchedule fills the rows before the schedule is shown.
        /// </summary>
        private void ProcessStaticSchedule(UIApplication app, Document doc, AdvancedRetrieveConfig config, RetrieveResult result)
        {
            try
            {
                LoggerService.LogInfo("Processing Static Schedule...");
                // The step runs when either StaticSchedule or MultiRetrieve is on. With only
                // MultiRetrieve on, it still runs and takes its names from an existing key
                // schedule below.
                if (!config.Options.StaticSchedule && !config.Options.MultiRetrieve)
                {
                    LoggerService.LogInfo("Static Schedule configuration is not enabled.");
                    return;
                }

                var scheduleName = config.StaticSchedule.ScheduleName;
                var parameterName = config.StaticSchedule.ParameterName;

                // With update on, or with the static option itself off, the schedule service is
                // asked for an existing key schedule that has the original id parameter. Both
                // names are out arguments, so they are overwritten whenever the call is made, even
                // if it returns false. When the first condition is false the call is skipped and
                // the configured names remain.
                if ((config.StaticSchedule.UpdatePreviouslyCreated || !config.Options.StaticSchedule) &&
                    _scheduleService.ExistsKeyScheduleWithOriginalIdParameter(app, doc, out scheduleName, out parameterName))
                {
                    LoggerService.LogInfo("Key schedule exists with original ID parameter.");
                }
                // Runs before the lookup below, so the name search only sees key schedules that
                // survive this deletion.
                _scheduleService.DeleteKeySchedulesWithHardwareParameters(app, doc, scheduleName, config.StaticSchedule.UpdatePreviouslyCreated);
                LoggerService.LogInfo("Old key scheduled cleared.");

                var newScheduleUniqueId = string.Empty;
                using (var trans = new Transaction(doc, "Create Door Key Schedule"))
                {
                    try
                    {
                        trans.Start();

                        ViewSchedule newSchedule = null;
                        // Reuse is by exact name among key schedules only. A match counts as
                        // updated and a newly created key schedule over Doors counts as created,
                        // both before any renaming.
                        newSchedule = new FilteredElementCollector(doc)
                            .OfClass(typeof(ViewSchedule))
                            .Cast<ViewSchedule>()
                            .FirstOrDefault(s => s.Definition.IsKeySchedule && s.Name == scheduleName);
                        if (newSchedule == null)
                        {
                            newSchedule = ViewSchedule.CreateKeySchedule(doc, new ElementId(BuiltInCategory.OST_Doors));
                            result.HardwareSetSchedulesCreated++;
                        }
                        else
                        {
                            result.HardwareSetSchedulesUpdated++;
                        }

                        if (newSchedule == null)
                        {
                            result.Failures.Add("Failed to create or find a key schedule for doors.");
                            LoggerService.LogInfo("No existing key schedule found and unable to create a new one.");
                            return;
                        }

                        // Fall back to the default names
                        if (string.IsNullOrEmpty(scheduleName))
                        {
                            // Applied only when neither config nor the lookup produced a schedule
                            // name. The parameter name is replaced together with it, so a
                            // configured parameter name is dropped whenever the schedule name is
                            // empty.
                            scheduleName = $"Braledor Key Schedule (Static Schedule)";
                            parameterName = "ZENVATRO Hardware Set";
                        }
                        newSchedule.Name = scheduleName;
                        // The openings step later looks for a non-shared parameter element with
                        // this same name and treats it as the door parameter that selects a row of
                        // this key schedule.
                        newSchedule.KeyScheduleParameterName = parameterName;
                        // An empty id after this block means the transaction failed, and the
                        // parameter and value steps below are skipped.
                        newScheduleUniqueId = newSchedule.UniqueId;

                        trans.Commit();
                        LoggerService.LogInfo($"Created new door key schedule: {scheduleName}");

                    }
                    catch (Exception ex)
                    {
                        // Logged both as text and as an exception, then recorded so
                        // ProcessRetrieveRequest reports it.
                        if (trans.HasStarted()) trans.RollBack();
                        LoggerService.LogInfo($"Error creating door key schedule: {ex.Message}");
                        LoggerService.LogException(ex);
                        result.Failures.Add($"Error creating door key schedule: {ex.Message}");
                    }
                }

                if (!string.IsNullOrEmpty(newScheduleUniqueId))
                {
                    // Uses the multi retrieve option list even for this key schedule, so
                    // config.MultiRetrieveData must be set. Hardware values are filled, and the
                    // schedule opened, only when at least one parameter was reported as added.
                    var updatedParamSchedule = _parameterService.AddParametersToSchedule(app, doc, newScheduleUniqueId, config.MultiRetrieveData.SelectedOptions);

                    if (updatedParamSchedule != null && updatedParamSchedule.Count > 0)
                    {
                        LoggerService.LogInfo($"Added parameters to new key schedule: {string.Join(", ", updatedParamSchedule.Select(p => p.Name))}");
                        if (doc.GetElement(newScheduleUniqueId) is ViewSchedule openSchedule)
                        {
                            // Filled before switching the active view. The helper opens, commits
                            // or rolls back its own transaction.
                            AddHardwareSetValuesToKeySchedule(app, doc, openSchedule, config, result);
                            app.ActiveUIDocument.ActiveView = openSchedule;
                            LoggerService.LogInfo($"Opened new key schedule: {openSchedule.Name}");
                        }
                    }
                    else
                    {
                        LoggerService.LogInfo("No parameters were added to the new key schedule.");
                    }
                }

                LoggerService.LogInfo("Static Schedule completed successfully.");
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                result.Failures.Add($"Error in Static Schedule: {ex.Message}");
            }
        }

        /// <summary>
        /// Fills the key schedule with one new row per hardware set from the newest retrieval file,
        /// all in one transaction. It inserts blank body rows, regenerates so the new key elements
        /// become visible, then walks the schedule's elements and assigns each an unused set. Each
        /// row gets the set number as its key name plus the original id, product list, notes and
        /// electrified flag, according to the selected options.
        /// </summary>
        private void AddHardwareSetValuesToKeySchedule(UIApplication app, Document doc, ViewSchedule schedule, AdvancedRetrieveConfig config, RetrieveResult result)
        {
            // Declared outside the try so the catch can roll it back and finally can dispose it.
            Transaction trans = null;
            try
            {
                trans = new Transaction(doc, "Add Hardware Set Values to Key Schedule");
                trans.Start();

                // long.Parse throws on a missing or non-numeric project id, and the catch turns
                // that into a rollback and a failure.
                var retrieveFiles = _braledorService.GetRevitRetrievalFiles(long.Parse(config.BraledorProjectId));
                // Sorts newest first because the arguments are swapped. A missing CreatedOn counts
                // as DateTime.MinValue, so undated files sort last. With files created at t1 < t2,
                // the t2 file is taken. An empty list leaves the file null, and a null id is
                // passed on.
                retrieveFiles.Sort((a, b) => DateTime.Compare(b.CreatedOn.GetValueOrDefault(), a.CreatedOn.GetValueOrDefault()));
                var hardwareScheduleFile = retrieveFiles.FirstOrDefault();

                XmlSettingsConfigurationManager _configurationManager = new XmlSettingsConfigurationManager();
                ExcelServiceReader _excelServiceReader = new ExcelServiceReader(_configurationManager);
                // ExcelToCSV yields key/value entries. Each value is wrapped as a hardware set
                // model, and the first one that passes IsDataValid is used, so invalid earlier
                // entries are skipped.
                var hwSetsModels = _excelServiceReader.ExcelToCSV(_braledorService, long.Parse(config.BraledorProjectId), hardwareScheduleFile?.Id)
                                                       .Select(s => new HWSetsScheduleModel(s.Value))
                                                       .FirstOrDefault(m => m.IsDataValid());

                // When no valid model is found, nothing is written, but the transaction below is
                // still committed as an empty change.
                if (hwSetsModels != null && hwSetsModels.IsDataValid())
                {
                    // A set, so equal entries collapse before counting. Its size decides how many
                    // rows are inserted.
                    var hwSets = hwSetsModels.HWSets.Values.ToHashSet();
                    var hwSetsCount = hwSets.Count;

                    TableData tableData = schedule.GetTableData();
                    TableSectionData sectionData = tableData.GetSectionData(SectionType.Body);

                    // Insert rows for our dataset
                    for (int i = 0; i < hwSetsCount; i++)
                    {
                        // Each insert goes after the current last row, so N sets add N rows below
                        // any existing rows. In a key schedule, every body row is a key element.
                        sectionData.InsertRow(sectionData.LastRowNumber + 1);
                    }

                    // Hides the field at index 0 of the definition in the schedule's display.
                    var idField = schedule.Definition.GetField(0);
                    idField.IsHidden = true;

                    //regen the table data
                    doc.Regenerate();
                    // Collecting with the schedule's id returns the elements shown in it, which
                    // here are the key rows, including rows that existed before this call.
                    var elements = new FilteredElementCollector(doc, schedule.Id).ToElements();
                    // Handled element ids are kept as integers so that each row receives at most
                    // one set.
                    var processedElements = new HashSet<int>();

                    // The original id and set number parameters are always written; the others are
                    // added only when matching options are selected.
                    var paramNames = new List<string>
                    {
                        "ZENVATRO Hardware Original Id",
                        "ZENVATRO Hardware Set",
                    };
                    // Options without an Id are dropped. hw2 to hw11 enable the products text,
                    // hw12 or hw13 the notes text, and hw14 the electrified flag.
                    var selectedOptions = config.MultiRetrieveData.SelectedOptions.Where(o => o.Id != null).ToList();
                    bool hardwareProductsExists = selectedOptions.Exists(o => o.Id != null && (o.Id == "hw2" || o.Id == "hw3" || o.Id == "hw4" || o.Id == "hw5" || o.Id == "hw6" || o.Id == "hw7" || o.Id == "hw8" || o.Id == "hw9" || o.Id == "hw10" || o.Id == "hw11"));
                    bool hardwareNotesExists = selectedOptions.Exists(o => o.Id != null && (o.Id == "hw12" || o.Id == "hw13"));
                    bool hardwareElectrifiedExists = selectedOptions.Exists(o => o.Id != null && o.Id == "hw14");
                    bool hardwareNVRComponentExists = selectedOptions.Exists(o => o.Id != null && o.Id == "hw15");
                    if (hardwareProductsExists) paramNames.Add("ZENVATRO Hardware Products");
                    if (hardwareNotesExists) paramNames.Add("ZENVATRO Hardware Notes");
                    if (hardwareElectrifiedExists) paramNames.Add("ZENVATRO Hardware Elec");

                    // Resolves each name to its parameter element. Names not found in the document
                    // are dropped, and their values are simply not written.
                    var parameterElements = paramNames.Select(paramName => _parameterService.GetBraledorParameterElement(app, doc, paramName))
                                                       .Where(pe => pe != null)
                                                       .ToList();
                    foreach (var elem in elements)
                    {
                        // Assignment stops once every set is used. With 3 sets and 5 rows, the
                        // first 3 rows the collector returns get values and the other 2 keep
                        // theirs.
                        if (processedElements.Contains(RevitApiHelper.GetIntValue(elem.Id)) || hwSets.Count <= 0) continue;
                        // First() on the HashSet picks whichever remaining set it enumerates
                        // first, so which row gets which set follows enumeration order, not set
                        // number.
                        var hwItem = hwSets.First();
                        //update the hardware set number param
                        Parameter setHWParam = ParameterService.GetElementParameter(doc, elem, new ElementId(BuiltInParameter.REF_TABLE_ELEM_NAME));
                        // The set number becomes the row's key name through the built-in reference
                        // table name parameter.
                        setHWParam.Set(hwItem.Number);
                        foreach (var paramElement in parameterElements)
                        {
                            // Looks up the row's parameter by definition. A row lacking it is
                            // skipped for this parameter only. The branches below then choose the
                            // value by the parameter's name.
                            var elemParam = elem.get_Parameter(paramElement.GetDefinition());
                            if (elemParam == null)
                            {
                                continue;
                            }
                            else if (paramElement.Name.Contains("ZENVATRO Hardware Original Id"))
                            {
                                elemParam.Set(hwItem.OriginalId);
                            }
                            else if (paramElement.Name.Contains("ZENVATRO Hardware Products"))
                            {
                                // Builds one line per product. Within a line, fields follow the
                                // order of the selected options, each followed by a space, and
                                // options whose Name matches no case add nothing. With Quantity
                                // then Description selected, 2 hinges give "2 Hinge " followed by
                                // an empty line.
                                var strBuilder = new StringBuilder();
                                var hardwareProducts = _braledorService.ParseHardwareProducts(hwItem.Products);

                                foreach (var prod in hardwareProducts)
                                {
                                    var iterator = "";
                                    foreach (var item in config.MultiRetrieveData.SelectedOptions)
                                    {
                                        switch (item.Name)
                                        {
                                            case "Quantity":
                                                iterator += $"{prod.quantity} ";
                                                break;
                                            case "Unit of Measure":
                                                iterator += prod.uom + " ";
                                                break;
                                            case "Description":
                                                iterator += prod.description + " ";
                                                break;
                                            case "Catalog Number":
                                                iterator += prod.catalogNumber + " ";
                                                break;
                                            case "Manufacture Finish":
                                                iterator += prod.finish + " ";
                                                break;
                                            case "Manufacturer":
                                                iterator += prod.manufacturer + " ";
                                                break;
                                            case "Product Notes":
                                                iterator += prod.notes + " " + prod.hardwareSetProductNotes + " ";
                                                break;
                                            case "Category":
                                                iterator += prod.category + " ";
                                                break;
                                            case "Electrified":
                                                iterator += $"{prod.electrified} ";
                                                break;
                                            case "DHI Sequence":
                                                iterator += $"{prod.dhiSequence} ";
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    // The explicit \n plus AppendLine's own line break leave an
                                    // empty line between products.
                                    strBuilder.AppendLine($"{iterator}\n");
                                }

                                string nValue = strBuilder.ToString();
                                elemParam.Set(nValue);
                            }
                            else if (paramElement.Name.Contains("ZENVATRO Hardware Notes"))
                            {
                                // Remarks and operational description are each included only when
                                // their option is selected, each as a labelled line followed by an
                                // empty line.
                                var stringBuilder = new StringBuilder();

                                // Add Remarks if selected
                                if (config.MultiRetrieveData.SelectedOptions.Exists(o => o.Name == "Hardware Set Notes"))
                                {
                                    stringBuilder.AppendLine($"Remarks: {hwItem.Remarks}\n");
                                }

                                // Add Operational Description if selected
                                if (config.MultiRetrieveData.SelectedOptions.Exists(o => o.Name == "Operational Description"))
                                {
                                    stringBuilder.AppendLine($"Operational Description: {hwItem.OperationalDescription}\n");
                                }

                                var nValue = stringBuilder.ToString();

                                // Only set if we actually have content
                                if (!string.IsNullOrEmpty(nValue))
                                {
                                    // An empty builder means neither option was selected, so the
                                    // existing value is left as it was rather than cleared.
                                    elemParam.Set(nValue);
                                }
                            }
                            else if (config.MultiRetrieveData.SelectedOptions.Exists(o => o.Name == "Electrified") && paramElement.Name.Contains("ZENVATRO Hardware Elec"))
                            {
                                // Writes 1 for "Yes" and 0 for any other text. An empty value or
                                // the literal "[BLANK]" leaves the parameter unchanged. This
                                // branch also needs an option named Electrified, not only the hw14
                                // id.
                                if (!string.IsNullOrWhiteSpace(hwItem.Electrified) && hwItem.Electrified != "[BLANK]")
                                {
                                    elemParam.Set((hwItem.Electrified == "Yes") ? 1 : 0);
                                }
                            }
                            else if (paramElement.Name.Contains("ZENVATRO Hardware Set"))
                            {
                                // Checked last; none of the earlier names contains this text, so
                                // only the set number parameter reaches this branch.
                                elemParam.Set(hwItem.Number);
                            }

                        }
                        // Removing the used set and recording the row make sure each set is
                        // written once and each row at most once.
                        hwSets.Remove(hwItem);
                        processedElements.Add(RevitApiHelper.GetIntValue(elem.Id));

                        //update the schedule retrieve result
                        result.HardwareSetsRetrieved++;
                        // Counts by the set's own Electrified text, whether or not the electrified
                        // parameter was selected or written.
                        if (hwItem.Electrified == "Yes")
                        {
                            result.ElectrifiedHardwareSets++;
                        }
                    }
                }

                //commit the trans
                trans.Commit();
            }
            catch (Exception ex)
            {
                // The transaction may be null or unstarted if construction or Start threw. The
                // finally block disposes it on the committed path too.
                if (trans != null && trans.HasStarted())
                {
                    trans.RollBack();
                }
                LoggerService.LogException(ex);
                result.Failures.Add($"Error adding hardware set values to key schedule: {ex.Message}");
            }
            finally
            {
                trans?.Dispose();
            }
        }

        /// <summary>
        /// Writes per-door values from the retrieval file onto matching Revit door instances. The
        /// selected single retrieve parameter gets the hardware set, the opening URL parameter gets
        /// the door URL, and the door's key parameter is pointed at the key row with the matching
        /// hardware set. Parameter handles are gathered first, then written model by model, each in
        /// its own transaction with a sub-transaction per door.
        /// </summary>
        private void ProcessOpeningsSimpleRetrieve(UIApplication app, Document doc, AdvancedRetrieveConfig config, RetrieveResult result)
        {
            try
            {
                LoggerService.LogInfo("Processing Single Retrieve...");
                // hw15 ties the URL write to multi retrieve. Without single retrieve, and without
                // multi retrieve plus hw15, the step does nothing.
                bool nvrEnabled = config.MultiRetrieveData.SelectedOptions.Exists(option => option.Id == "hw15");
                if (!config.Options.SingleRetrieve && !(config.Options.MultiRetrieve && nvrEnabled))
                {
                    LoggerService.LogInfo("Single Retrieve configuration is not enabled.");
                    return;
                }

                //get the key schedule if exists
                IList<Element> keySchedule = null;
                ParameterElement keySchedParam = null;
                // Only door key schedules with a shared-parameter field whose name contains the
                // original id text qualify. The first one found ends both loops.
                if (config.Options.StaticSchedule || config.Options.MultiRetrieve)
                {
                    List<ViewSchedule> schedules = new FilteredElementCollector(doc)
                        .OfClass(typeof(ViewSchedule))
                        .Cast<ViewSchedule>()
                        .Where(s => s.Definition.CategoryId == new ElementId(BuiltInCategory.OST_Doors) && s.Definition.IsKeySchedule)
                        .ToList();

                    foreach (ViewSchedule schedule in schedules)
                    {
                        // Get the field order to check if one of the fields is the ZENVATRO Hardware Original Id
                        IList<ScheduleFieldId> fieldIds = schedule.Definition.GetFieldOrder();
                        foreach (ScheduleFieldId fieldId in fieldIds)
                        {
                            ScheduleField field = schedule.Definition.GetField(fieldId);
                            ElementId paramId = field.ParameterId;

                            if (paramId != ElementId.InvalidElementId)
                            {
                                Element element = doc.GetElement(paramId);
                                if (element is SharedParameterElement sharedParam &&
                                    sharedParam.Name.Contains("ZENVATRO Hardware Original Id"))
                                {
                                    // Found a door key schedule with ZENVATRO Hardware Original ID field
                                    keySchedule = new FilteredElementCollector(doc, schedule.Id).ToElements();
                                    LoggerService.LogInfo($"Found key schedule with Original Id parameter: {schedule.Name}");

                                    // Finds the non-shared parameter element named as the
                                    // schedule's key parameter. It stays null when no such element
                                    // exists, and then no key values are written.
                                    keySchedParam = new FilteredElementCollector(doc)
                                                .OfClass(typeof(ParameterElement))
                                                .Cast<ParameterElement>()
                                                .FirstOrDefault(pe => pe.Name == schedule.KeyScheduleParameterName &&
                                                    !(pe is SharedParameterElement));

                                    break;
                                }
                            }
                        }

                        // Leaves the outer loop once the inner loop has found a match, so later
                        // key schedules are not examined.
                        if (keySchedule != null) break;
                    }
                }

                // Process the retrieve type and its settings
                result.OpeningsUpdated = 0;
                // OpeningsUpdated was reset just above, so this step's count replaces any earlier
                // value. param is set only when single retrieve is on. It and the URL parameter
                // are the two possible write targets, and the step needs at least one of them.
                var param = config.Options.SingleRetrieve ? config.SingleRetrieveData?.SelectedParameter : null;
                ParameterElement hwParamZenvatro = null;

                if (config.Options.MultiRetrieve && nvrEnabled)
                {
                    hwParamZenvatro = _parameterService.GetBraledorParameterElement(app, doc, "ZENVATRO Opening URL");
                    if (hwParamZenvatro == null)
                    {
                        // Recorded as a failure, but the step still continues if a single retrieve
                        // parameter is available.
                        result.Failures.Add("ZENVATRO Opening URL parameter not found in the document.");
                    }
                }

                ParameterElement paramElem = null;
                if (config.Options.SingleRetrieve && config.SingleRetrieveData.SelectedParameter != null)
                {
                    // A result that is not a ParameterElement leaves paramElem null, and no
                    // hardware set value is written.
                    paramElem = doc.GetElement(config.SingleRetrieveData.SelectedParameter.Id) as ParameterElement;
                }

                // Reported but not fatal while the URL parameter can still be written; the check
                // below returns only when neither target exists.
                if (param == null && config.Options.SingleRetrieve)
                {
                    result.Failures.Add("No parameter selected for Single Retrieve.");
                }

                if (param == null && hwParamZenvatro == null)
                {
                    //return that at least one option should be selected
                    result.Failures.Add("No parameters for openings retrieve");
                    return;
                }

                var currentParameters = new List<CurrentParameters>();
                // Door instances are the update candidates; the list shrinks below as doors are
                // updated.
                var revitDoorElements = doc.GetCategorizedElementsFromDocument<FamilyInstance>(BuiltInCategory.OST_Doors).ToList();
                // Get openings
                var retrieveFiles = _braledorService.GetRevitRetrievalFiles(long.Parse(config.BraledorProjectId));
                // Uses the same newest-first selection as the key schedule writer, so undated
                // files sort last.
                retrieveFiles.Sort((a, b) => DateTime.Compare(b.CreatedOn.GetValueOrDefault(), a.CreatedOn.GetValueOrDefault()));
                var hardwareScheduleFile = retrieveFiles.FirstOrDefault();

                XmlSettingsConfigurationManager _configurationManager = new XmlSettingsConfigurationManager();
                ExcelServiceReader _excelServiceReader = new ExcelServiceReader(_configurationManager);
                // Each entry's key and value build a BraledorScheduleModel. A null result from
                // ExcelToCSV leaves the model list null and the door list below empty.
                var zenvatroDoorsModels = _excelServiceReader.ExcelToCSV(_braledorService, long.Parse(config.BraledorProjectId), hardwareScheduleFile?.Id)?
                                                .Select(s => new BraledorScheduleModel(s.Key, s.Value)).ToList();

                // Doors from all models are flattened into one list; models without doors
                // contribute nothing.
                var zenvatroDoors = zenvatroDoorsModels?.Where(model => model.Doors != null).SelectMany(model => model.Doors).ToList() ?? new List<BraledorScheduleModel.ZenvatroDoor>();

                var definition = _parameterService.GetBraledorParameterElement(app, doc, "ZENVATRO Hardware Set")?.GetDefinition();
                // Maps each key row's hardware set value to that row, skipping rows with an empty
                // value. With no key schedule found, the map is empty. Two rows with the same
                // value make ToDictionary throw, which ends the step through the outer catch.
                Dictionary<string, Element> mappings = keySchedule?.Select(e => new { Element = e, Param = e.get_Parameter(definition) })
                                                                                   .Where(x => x.Param != null && x.Param.HasValue && !string.IsNullOrEmpty(x.Param.AsString()))
                                                                                   .ToDictionary(x => x.Param.AsString(), x => x.Element) ?? new Dictionary<string, Element>();
                // Resolves each retrieved door's unique id to the key row for its hardware set.
                // Doors whose set has no row are absent and get no key write.
                var customKeyScheduleMappings = new Dictionary<string, Element>();
                foreach (var door in zenvatroDoors)
                {
                    if (mappings.TryGetValue(door.HardwareSet, out Element element))
                    {
                        customKeyScheduleMappings[door.UniqueId] = element;
                    }
                }

                LoggerService.LogInfo($"Found {zenvatroDoors.Count} doors in Braledor.");
                LoggerService.LogInfo($"Found {customKeyScheduleMappings.Count} mappings to existed key schedule");

                // if keyschedule is not null, find matches between revit doors and mappings.
                // keySchedule values is elements, Revit doors is fam instances
                foreach (var zenvatroDoor in zenvatroDoors)
                {
                    //find a door
                    string previousParameterValue = "";

                    // Retrieved doors are matched to Revit instances by UniqueId. Doors without a
                    // match get no parameters and are not queued.
                    var revitDoorElement = revitDoorElements.FirstOrDefault(ele =>
                                    string.Equals(zenvatroDoor.UniqueId, ele.UniqueId, StringComparison.CurrentCulture));
                    Parameter hwParam = null;
                    Parameter urlParam = null;
                    Parameter keyParam = null;
                    if (revitDoorElement != null)
                    {

                        if (paramElem != null) hwParam = revitDoorElement?.get_Parameter(paramElem.GetDefinition());
                        if (hwParamZenvatro != null)
                        {
                            urlParam = revitDoorElement?.get_Parameter(hwParamZenvatro.GetDefinition());
                        }
                        // The key parameter is taken only when a key row maps to this door, so a
                        // non-null KeyParameter later implies that the mapping holds this door.
                        if (keySchedParam != null && customKeyScheduleMappings.TryGetValue(zenvatroDoor.UniqueId, out Element eleVal))
                        {
                            keyParam = revitDoorElement.get_Parameter(keySchedParam.GetDefinition());
                        }
                    }

                    // Doors are queued only when a hardware set or URL parameter exists; a key
                    // parameter alone does not queue a door.
                    if (hwParam != null || urlParam != null)
                    {
                        // Captures the current single retrieve value before any write; it is empty
                        // when only the URL is being written.
                        previousParameterValue = hwParam != null
                            ? ParameterService.GetElementParameterValue(revitDoorElement.Document, revitDoorElement, hwParam.Id, default, true)
                            : "";
                        currentParameters.Add(new CurrentParameters(zenvatroDoor, hwParam, urlParam, keyParam, previousParameterValue, revitDoorElement.GroupId));
                    }
                }

                // Runs one transaction per retrieved model and rechecks every queued door against
                // that model's own doors.
                foreach (var doorModel in zenvatroDoorsModels)
                {
                    using (Transaction tran = new Transaction(doc))
                    {
                        tran.Start("Updating openings");
                        foreach (var ElemParam in currentParameters)
                        {
                            // Found again by unique id because a door updated in an earlier pass
                            // has been removed from revitDoorElements and is skipped here.
                            var revitDoorElement = revitDoorElements.FirstOrDefault(ele =>
                                    string.Equals(ElemParam.ZenvatroDoor.UniqueId, ele.UniqueId, StringComparison.CurrentCulture));

                            if (revitDoorElement == null) continue;

                            Parameter hwParameter = ElemParam.HWParameter;
                            Parameter urlParameter = ElemParam.URLParameter;
                            // Uses this model's own entry for the door, so values come from the
                            // model being processed; doors absent from it are skipped in this
                            // pass.
                            var doorZenvatroModel = doorModel.Doors?.FirstOrDefault(d => d.UniqueId == revitDoorElement.UniqueId);
                            if (doorZenvatroModel == null) continue;

                            //wrap parameters
                            using (SubTransaction subTran = new SubTransaction(doc))
                            {
                                // Each write has its own try, so one failing set does not stop the
                                // others. Parameter.Set returns whether the value was applied.
                                subTran.Start();
                                var hwParamSet = false;
                                var urlParamSet = false;
                                var keySchedValSet = false;

                                if (doorZenvatroModel != null)
                                {
                                    try
                                    {
                                        hwParamSet = hwParameter != null && hwParameter.Set(doorZenvatroModel.HardwareSet);
                                    }
                                    catch (Exception ex)
                                    {
                                        LoggerService.LogInfo("Hardware Set parameter could not be updated");
                                        LoggerService.LogException(ex);
                                    }

                                    try
                                    {
                                        urlParamSet = urlParameter != null && urlParameter.Set(doorZenvatroModel.DoorUrl);
                                    }
                                    catch (Exception ex)
                                    {
                                        LoggerService.LogInfo("URL parameter could not be updated");
                                        LoggerService.LogException(ex);
                                    }

                                    try
                                    {
                                        // The indexer is reached only with a non-null
                                        // KeyParameter, which was assigned only when the mapping
                                        // held this door's unique id. The parameter is set to the
                                        // key row's element id.
                                        keySchedValSet = ElemParam.KeyParameter != null && !String.IsNullOrEmpty(doorZenvatroModel.HardwareSet) &&
                                                         ElemParam.KeyParameter.Set(customKeyScheduleMappings[doorZenvatroModel.UniqueId].Id);
                                    }
                                    catch (Exception ex)
                                    {
                                        LoggerService.LogInfo("Key parameter could not be updated");
                                        LoggerService.LogException(ex);
                                    }

                                    // A door counts only when the sub-transaction commits and the
                                    // hardware set or URL write succeeded; a key write alone is
                                    // not enough. Otherwise the door is neither counted nor
                                    // removed, so a later model's pass may try it again.
                                    if (subTran.Commit() != TransactionStatus.Committed || !(hwParamSet || urlParamSet))
                                    {
                                        continue;
                                    }
                                }

                                if (hwParamSet || urlParamSet || keySchedValSet)
                                {
                                    result.OpeningsUpdated++;
                                }
                                revitDoorElements.Remove(revitDoorElement);
                            }
                        }
                        // Commits all of this model's committed sub-transactions together.
                        tran.Commit();
                    }
                }
                // Per-door write errors are only logged, so this message also appears when some
                // writes failed.
                LoggerService.LogInfo("Single Retrieve completed successfully.");
            }
            catch (Exception ex)
            {
                LoggerService.LogException(ex);
                result.Failures.Add($"Error in Single Retrieve: {ex.Message}");
            }
        }
        #endregion

        #region Private Helper Classes
        /// <summary>
        /// Per-door snapshot taken before any transaction: the retrieved door, the parameter
        /// handles to write, and the value found before writing. Being a struct, each list entry is
        /// an independent value.
        /// </summary>
        internal struct CurrentParameters
        {
            public BraledorScheduleModel.ZenvatroDoor ZenvatroDoor;
            public Autodesk.Revit.DB.Parameter HWParameter;
            public Autodesk.Revit.DB.Parameter URLParameter;
            public Autodesk.Revit.DB.Parameter KeyParameter;
            /// <summary>
            /// Value of the single retrieve parameter before the update, or empty when only the URL
            /// is written.
            /// </summary>
            public string PreviousParameterValue;
            /// <summary>
            /// GroupId of the door instance when captured; Revit gives InvalidElementId for a door
            /// that is not in a group.
            /// </summary>
            public Autodesk.Revit.DB.ElementId DoorElementGroupId;

            public CurrentParameters(BraledorScheduleModel.ZenvatroDoor zenvatroDoor, Autodesk.Revit.DB.Parameter hwParameter, Autodesk.Revit.DB.Parameter urlParameter,
                Autodesk.Revit.DB.Parameter keyParameter, string previousParameter, Autodesk.Revit.DB.ElementId doorElementGroupId)
            {
                ZenvatroDoor = zenvatroDoor;
                HWParameter = hwParameter;
                URLParameter = urlParameter;
                KeyParameter = keyParameter;
                PreviousParameterValue = previousParameter;
                DoorElementGroupId = doorElementGroupId;
            }
        }
        #endregion
    }
}
