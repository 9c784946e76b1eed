/*
 * Turns the selected Revit schedules into one Excel workbook of opening data and returns that file
 * together with the user's additional files. Process groups the schedules by their owning
 * document. For a linked document it unloads the link type, opens the linked file on its own, and
 * points the Document property at it until CloseAndReloadLinkedModel closes the file, reloads the
 * link and restores the host. Each schedule's elements become parameter rows and one sheet, while
 * Summary gathers counts and failures. Last, GetDeletedDoors compares the service's existing
 * openings with the current host and link elements to add a deleted-doors sheet. Document,
 * Project, Schedules, Summary and AdditionalFiles must be set before Process is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Classes.Extensions;

namespace SyvoVex.Services.Send;

/// <summary>
///     Process schedules provided by <see cref="Document" /> and write them to an Excel file using
///     <see cref="ParameterService" /> and <see cref="ExcelService" />
/// </summary>
public class SchedulesProcessor
{
    private readonly Dictionary<string, string> braledorLinkedModelsIds = new();

    private string mainModelId = string.Empty;
    private readonly IBraledorService _braledorService;
    /// <summary>
    /// Progress is reported in units of this size per schedule, so the maximum is scheduleCount *
    /// 1000. For example, door 5 of 10 in the second of 3 schedules reports 1000 + 500 = 1500 of
    /// 3000.
    /// </summary>
    private const int ProgressScale = 1000;

    /// <summary>
    ///     Service to process ViewSchedules to be ready to send to Braledor
    /// </summary>
    /// <param name="braledorService">Service to get existing openings from braledor</param>
    public SchedulesProcessor(IBraledorService braledorService) =>
        _braledorService = braledorService ?? throw new ArgumentNullException(nameof(braledorService));

    /// <summary>
    ///     Document from which schedules will be extracted
    /// </summary>
    public Document Document { get; set; }

    /// <summary>
    ///     Braledor project to that the schedules will be send
    /// </summary>
    public ProjectModel Project { get; set; }

    /// <summary>
    ///     Additional files selected by the user which will also be sent to Braledor
    /// </summary>
    public IEnumerable<FileViewModel> AdditionalFiles { get; set; }

    /// <summary>
    ///     List of view schedules which will to be sent to Braledor
    /// </summary>
    public IList<ViewSchedule> Schedules { get; set; }

    /// <summary>
    ///     Detailed data on number of copied openings and failures
    /// </summary>
    public IExportDataSummary Summary { get; set; }

    /// <summary>
    ///     Processes all the selected view schedules, and writes them to an Excel sheets
    /// </summary>
    public IEnumerable<FileViewModel> Process(System.Threading.CancellationToken cancellationToken)
    {
        LoggerService.LogInfo("Collecting & Preprocessing door openings data started.");
        SchedulesProcessingStarted?.Invoke(this, EventArgs.Empty);
        LoggerService.LogInfo("Connected to Braledor project [" + Project?.Name + "]");

        // Serves both as the progress index and as the "n of m" number in logs. It is advanced on
        // every path through a schedule: by RegisterFailedSchedule callers before continue, or by
        // the post-increment inside the first progress event. After that event it holds the
        // 1-based index, which is why later progress maths subtracts one.
        int scheduleCounter = 0;
        var scheduleCount = Schedules.Count;
        // The host is captured here because the Document property is replaced by a linked document
        // while a linked group is processed, and must be restored to this value afterwards.
        var mainDocument = Document;

        var modelIdProvider = new ModelIdProvider(this._braledorService, mainDocument, Project);
        var filesToSave = new List<FileViewModel>();
        var dataSheets = new List<ZenvatroTableDataSheet>();
        // Holds the titles of loaded link documents seen in any schedule, so a link seen by
        // several schedules counts once in ModelsCount.
        var revitLinkedModels = new HashSet<string>();

        // Grouping by owning document lets all schedules of one linked model share a single open
        // and close of that model in the finally block below.
        foreach (var scheduleGroup in Schedules.Select(s => new ViewScheduleModel(s)).GroupBy(s => s.Schedule.Document))
        {
            /// Will be used in <see cref="CloseAndReloadLinkedModel"/>.
            Document linkedDocument = null;
            // Both stay null for host schedules. They are set only when a linked file was actually
            // opened, and the finally block uses them to decide what to close and reload.
            RevitLinkType revitLinkedType = null;

            var elementsList = new List<Element>();
            // These sets are scoped to one document group and are summed into Summary after the
            // group. An identifier seen in two groups is therefore counted twice.
            var doorIdsHashSet = new HashSet<string>();
            var curtainWallPanelsIdsHashSet = new HashSet<string>();
            // The try/finally makes sure the opened linked model is closed and reloaded, and
            // Document restored, even when a schedule throws or cancellation is requested.
            try
            {
                foreach (var currentSchedule in scheduleGroup)
                {
                    SendCancellationLog.ThrowIfCanceled(cancellationToken,
                            $"schedules: before schedule {scheduleCounter + 1} of {scheduleCount}");
                    var schedule = currentSchedule.Schedule;
                    var scheduleName = schedule.Name;
                    LoggerService.LogInfo($"SEND: Schedule processing started: [{schedule.Name}] ({scheduleCounter + 1} of {scheduleCount}).");
                    
                    // Once the first linked schedule of a group has opened its file, Document
                    // points at that file. Later schedules of the same group then fail this path
                    // comparison and take the branch that reuses linkedDocument, instead of
                    // opening the file again.
                    if (currentSchedule.IsLinked && currentSchedule.DocumentPath != Document.PathName)
                    {
                        try
                        {
                            // Finds the link type by searching the current document's link
                            // instances for one whose loaded document has the schedule's path. A
                            // link that is not loaded returns null from GetLinkDocument and never
                            // matches.
                            var docLinkedId = new FilteredElementCollector(Document)
                                .OfClass(typeof(RevitLinkInstance))
                                .Cast<RevitLinkInstance>()
                                .Where(instance => instance.GetLinkDocument()?.PathName == currentSchedule.DocumentPath)
                                .FirstOrDefault()?
                                .GetTypeId();

                            // When no matching link instance exists, the schedule is counted as
                            // failed and skipped rather than aborting the whole export.
                            if (docLinkedId != null && docLinkedId != ElementId.InvalidElementId)
                            {
                                var titleLinked = currentSchedule.DocumentPath;
                                var linkedScheduleId = currentSchedule.ScheduleId;
                                revitLinkedType = mainDocument.GetElement(docLinkedId) as RevitLinkType;
                                LoggerService.LogInfo("Found linked file: " + titleLinked);

                                SendCancellationLog.ThrowIfCanceled(cancellationToken,
                                    $"schedules: before opening linked model [{titleLinked}]");
                                // The link is unloaded before the same file is opened as a
                                // standalone document. CloseAndReloadLinkedModel reloads it
                                // afterwards.
                                revitLinkedType.Unload(null);
                                linkedDocument = mainDocument.Application.OpenDocumentFile(titleLinked);

                                // Re-bind the schedule to the newly opened linked document
                                schedule = linkedDocument.GetElement(linkedScheduleId) as ViewSchedule;

                                // From here on, every collector and parameter lookup for this
                                // group runs against the linked model, until the finally block
                                // restores the host.
                                Document = linkedDocument;
                            }
                            else
                            {
                                scheduleCounter++;
                                RegisterFailedSchedule(scheduleName);
                                continue;
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch (Exception e)
                        {
                            LoggerService.LogException(e);
                            scheduleCounter++;
                            RegisterFailedSchedule(scheduleName);
                            continue;
                        }
                    }
                    else if (currentSchedule.IsLinked)
                    {
                        // A later schedule of a group whose linked file is already open is
                        // re-fetched by id from that open document.
                        schedule = linkedDocument.GetElement(currentSchedule.ScheduleId) as ViewSchedule;
                    }
                    else
                    {
                        // Host schedules are re-fetched by id from the host document, which was
                        // captured before Document could change.
                        schedule = mainDocument.GetElement(currentSchedule.ScheduleId) as ViewSchedule;
                    }

                List<FamilyInstance> doorsList;
                List<List<string>> openingsList;
                ScheduleExportDataSummary scheduleSummary;
                int doorCount;
                var doorCounter = 0;

                try
                {
                    // The post-increment reports the previous count as the start value. The first
                    // schedule reports 0 of scheduleCount * 1000, then the counter becomes 1.
                    ProcessStatusChanged?.Invoke(this,
                        new ProcessingEventArgs($"collecting openings{Environment.NewLine}{schedule.Name}", (scheduleCounter++) * ProgressScale,
                            scheduleCount * ProgressScale));
                    // A collector scoped to the schedule's id returns only what that schedule view
                    // shows. Instances of links that are unloaded or hidden in the schedule are
                    // excluded.
                    var instances = new FilteredElementCollector(Document, schedule.Id)
                        .OfClass(typeof(RevitLinkInstance))
                        .Cast<RevitLinkInstance>()
                        .Where(instance => instance.GetLinkDocument() != null && !instance.IsHidden(schedule))
                        .ToList();

                    SendCancellationLog.ThrowIfCanceled(cancellationToken,
                        $"schedules: after collecting link instances of [{schedule.Name}]");
                    foreach (var doc in instances.Select(i => i.GetLinkDocument()))
                    {
                        revitLinkedModels.Add(ParameterService.GetDocumentTitle(doc));
                    }

                    // Collects the openings from the schedule's own document that pass
                    // ParameterService.CategoryFilter. Linked elements are appended afterwards.
                    doorsList = new FilteredElementCollector(Document, schedule.Id).OfClass(typeof(FamilyInstance))
                        .WherePasses(ParameterService.CategoryFilter).Cast<FamilyInstance>()
                        .Where(familyInstance =>
                            // Exclude family instances nested in a door
                            familyInstance.SuperComponent == null
                            || familyInstance.SuperComponent.Category.Id
                            != new ElementId(BuiltInCategory.OST_Doors)).ToList();

                    LoggerService.LogInfo($"Found [Main Model] with {doorsList.Count} openings in schedule [{schedule.Name}]");
                    // Link instances are grouped by type, so filtering runs once per linked model
                    // using its first instance. The result is then added once per instance: a
                    // model placed twice with 10 matching elements contributes 20 entries,
                    // matching the count in the log below.
                    foreach (var grouping in instances.GroupBy(i => i.GetTypeId()))
                    {
                        SendCancellationLog.ThrowIfCanceled(cancellationToken,
                            $"schedules: filtering linked elements for [{schedule.Name}]");
                        var elementsLinkedList =
                            FilteringService.GetFilteredElements(grouping.FirstOrDefault(), schedule, cancellationToken);
                        foreach (var doc in grouping)
                        {
                            doorsList.AddRange(elementsLinkedList);
                        }
                        LoggerService.LogInfo($"Found linked model [{grouping.FirstOrDefault().Name}] with {elementsLinkedList.Count * grouping.Count()} openings in schedule [{schedule.Name}]");
                    }

                    ParameterService.DetectWidthAndHeight(schedule);
                    // The counter was already incremented by the first event, so (scheduleCounter
                    // - 1) reports the start of this schedule's slice of the progress range.
                    ProcessStatusChanged?.Invoke(this, new ProcessingEventArgs(
                        $"collecting openings{Environment.NewLine}{schedule.Name}{Environment.NewLine}combined and calculated parameters preprocessing",
                        (scheduleCounter - 1) * ProgressScale,
                        scheduleCount * ProgressScale));


                    SendCancellationLog.ThrowIfCanceled(cancellationToken,
                        $"schedules: before building element matcher for [{schedule.Name}]");
                    // The matcher is built from the complete element list, host and linked, before
                    // rows are generated, so every element is passed the same matcher.
                    var matcher = new ElementInScheduleMatcher(schedule, instances, doorsList, cancellationToken);

                    doorCount = doorsList.Count;
                    doorCounter = 0;
                    var doorsFilter = new ElementCategoryFilter(BuiltInCategory.OST_Doors);
                    var curtainWallPanelsFilter = new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallPanels);

                    // The projection has side effects: progress events, cancellation checks and
                    // hash-set updates. They all happen when ToList forces it here.
                    openingsList = doorsList.Select(ele =>
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            SendCancellationLog.ObserveAndThrow(cancellationToken,
                                $"schedules: [{schedule.Name}] door {doorCounter} of {doorCount}");
                        }
                        doorCounter++;
                        // Progress moves across this schedule's slice in proportion to the
                        // elements done. With scheduleCounter 2, doorCount 4 and doorCounter 1,
                        // the value is 1000 + 250 = 1250. The doorCount guard avoids division by
                        // zero.
                        var progressValue = (scheduleCounter - 1) * ProgressScale
                                           + (doorCount > 0 ? doorCounter * ProgressScale / doorCount : ProgressScale);
                        ProcessStatusChanged?.Invoke(this, new ProcessingEventArgs(
                            $"collecting openings{Environment.NewLine}{schedule.Name} - {doorCounter} of {doorCount}",
                            progressValue,
                            scheduleCount * ProgressScale));
                        // Host elements find no link instance and pass null. For a model linked
                        // several times, the first instance with that document is used.
                        var linkedInstance = instances.FirstOrDefault(i => Equals(i.GetLinkDocument(), ele.Document));

                        // The Braledor model id is looked up by the title of the document that
                        // owns the element, so host and linked elements get their own ids.
                        var braledorModelId = modelIdProvider.GetModelId(ele.Document.Title);
                        elementsList.Add(ele);
                        var parameters = ParameterService.GetElementParameterValues(
                            Document,
                            schedule,
                            linkedInstance,
                            ele,
                            matcher,
                            braledorModelId);
                        // The first value of the parameter row serves as the element's identifier
                        // when counting distinct doors and curtain wall panels.
                        var uniqueId = parameters.FirstOrDefault();

                        // Only elements in the Doors category add to the door total. Duplicates
                        // within the group are ignored.
                        if (doorsFilter.PassesFilter(ele) && !doorIdsHashSet.Contains(uniqueId))
                        {
                            doorIdsHashSet.Add(uniqueId);
                        }

                        // Curtain wall panels are counted separately from doors by the same rule,
                        // using the same identifier.
                        if (curtainWallPanelsFilter.PassesFilter(ele) && !curtainWallPanelsIdsHashSet.Contains(uniqueId))
                        {
                            curtainWallPanelsIdsHashSet.Add(uniqueId);
                        }

                        return parameters;
                    }).ToList();

                    SendCancellationLog.ThrowIfCanceled(cancellationToken,
                        $"schedules: before grouping openings of [{schedule.Name}]");
                    // Sheets are numbered by their position in the workbook, so the first
                    // schedule's sheet gets number 1.
                    dataSheets.Add(new ZenvatroTableDataSheet
                    {
                        Name = ExcelService.PrepareSheetName(dataSheets.Count() + 1, schedule.SanitizedScheduleName()),
                        TableData = ParameterService.GroupElementsAndAddHeaders(schedule, openingsList)
                    });

                    scheduleSummary = new ScheduleExportDataSummary
                    {
                        NumberOfOpenings = openingsList.Count,
                        ScheduleName = schedule.Name
                    };
                    LoggerService.LogInfo($"Found schedule [{scheduleSummary.ScheduleName}] with {scheduleSummary.NumberOfOpenings} openings");
                    // Each successful schedule adds one entry with its row count. Failed schedules
                    // add an entry with zero openings, so every schedule appears in
                    // Summary.Schedules.
                    Summary.Schedules.Add(scheduleSummary);
                    LoggerService.LogInfo($"SEND: Schedule processing finished: [{schedule.Name}] with {openingsList.Count} openings.");
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    LoggerService.LogException(e);
                    LoggerService.LogInfo($"SEND: Schedule processing failed: [{schedule.Name}]. Continuing with the remaining schedules.");
                    Summary.FailuresCount++;
                    Summary.Schedules.Add(
                        new ScheduleExportDataSummary
                        {
                            ScheduleName = schedule.Name,
                            NumberOfOpenings = 0,
                        });
                }
                }
            }
            finally
            {
                // The observation is logged only when a linked model was involved. The cleanup
                // call still runs for host groups, where it only restores Document.
                if (linkedDocument != null || revitLinkedType != null)
                {
                    SendCancellationLog.Observed("schedules: restoring linked model state");
                }
                CloseAndReloadLinkedModel(linkedDocument, revitLinkedType, mainDocument);
            }

            /// Uniqueness is established by a unique <c>braledorId</c> in the schedule data file.
            Summary.TotalNumberOfDoors += doorIdsHashSet.Count();
            // The totals accumulate across groups because these sets are recreated for each
            // document group.
            Summary.TotalNumberOfCurtainWallPanels += curtainWallPanelsIdsHashSet.Count();
        }

        /// Sum host (the currently active document) + linked models encountered while building the schedule data file
        Summary.ModelsCount = revitLinkedModels.Count + 1;
        Summary.LinkedModels = revitLinkedModels.ToList();
        string excelFileName = string.Empty;

        // With no selected schedules, neither a workbook nor a deleted-doors sheet is produced,
        // and only the additional files are returned.
        if (Schedules.Any())
        {
            SendCancellationLog.ThrowIfCanceled(cancellationToken, "schedules: before collecting deleted doors");
            // The deleted-doors sheet is always numbered after every schedule sheet. It runs after
            // all groups, when Document is back to the host.
            dataSheets.Add(new ZenvatroTableDataSheet()
            {
                Name = ExcelService.PrepareSheetName(dataSheets.Count() + 1, "BRALEDOR - DELETED DOORS"),
                TableData = GetDeletedDoors(modelIdProvider)
            });

            LoggerService.LogInfo($"Total openings sent: {Summary.TotalNumberOfOpenings}");

            // Save the consolidated schedule data file
            SendCancellationLog.ThrowIfCanceled(cancellationToken, "schedules: before writing the Excel workbook");
            // SaveToExcel returns only a file name, which is combined with the user data folder to
            // form the full path.
            excelFileName = ExcelService.SaveToExcel(dataSheets, cancellationToken);

            // ContentNames lists every schedule in Summary, including failed ones recorded with
            // zero openings.
            filesToSave.Add(new FileViewModel()
            {
                Path = System.IO.Path.Combine(RegistryService.UserDataFolderPath, excelFileName),
                ContentNames = Summary.Schedules.Select(s => s.ScheduleName).ToList(),
                ContentKind = FileContentKind.Schedules
            });
            Summary.ScheduleDataFile = filesToSave.Last();

            LoggerService.LogInfo($"Consolidated schedules to one file: {excelFileName}");
        }

        // Summary's list of additional files is replaced. Each user file is copied into a new view
        // model carrying only its Path and is added to both Summary and the result.
        Summary.AdditionalFiles = [];
        foreach (var file in AdditionalFiles)
        {
            var fileViewModel = new FileViewModel
            {
                Path = file.Path
            };
            Summary.AdditionalFiles.Add(fileViewModel);
            filesToSave.Add(fileViewModel);
        }

        // When a workbook was written it comes first in the returned list, followed by the
        // additional files in their given order.
        return filesToSave;
    }

    /// <summary>
    /// Records one failed schedule the same way as the catch block in Process: it logs, increments
    /// FailuresCount and adds a zero-opening entry.
    /// </summary>
    private void RegisterFailedSchedule(string scheduleName)
    {
        LoggerService.LogInfo($"SEND: Schedule processing failed: [{scheduleName}]. Continuing with the remaining schedules.");
        Summary.FailuresCount++;
        Summary.Schedules.Add(new ScheduleExportDataSummary { ScheduleName = scheduleName, NumberOfOpenings = 0 });
    }

    /// <summary>
    /// Undoes the linked-model opening done in Process. Errors are only logged, so cleanup cannot
    /// hide the exception or cancellation that triggered it. The finally block always points
    /// Document back at the host, even when both arguments are null.
    /// </summary>
    private void CloseAndReloadLinkedModel(Document currentLinkedDocument, RevitLinkType linkedType,
        Document mainDocument)
    {
        try
        {
            // Close the currently opened linked model
            if (currentLinkedDocument != null)
            {
                // Changes made while the linked file was open are discarded rather than saved.
                var closeResult = currentLinkedDocument.Close(saveModified: false);
                if (!closeResult)
                    LoggerService.LogInfo($"Linked model close error");
                else
                    LoggerService.LogInfo($"Linked model closed");
            }

            // Reload the linked model again
            if (linkedType != null)
            {
                // Reloading restores the link that Process unloaded before opening the file. The
                // load result is logged but not checked.
                var reloadResult = linkedType.Reload();
                LoggerService.LogInfo("Linked model reload result: " + reloadResult.LoadResult);
            }
        }
        catch (Exception e)
        {
            LoggerService.LogException(e);
        }
        finally
        {
            Document = mainDocument;
        }
    }

    /// <summary>
    /// Builds the deleted-doors sheet. It fetches the project's existing openings from the service
    /// and keeps those whose ExchangeTypeId belongs to the host or a loaded link. Any opening whose
    /// RevitId is missing from the current element keys is reported. Any error yields an empty
    /// list, so the sheet still has its header row. Document must already be the host here.
    /// </summary>
    private ZenvatroTableData GetDeletedDoors(ModelIdProvider modelIdProvider)
    {
        List<OpeningViewModel> deletedElements;
        try
        {
            List<OpeningViewModel> braledorElements = _braledorService.GetExistingOpenings(Project);

            LoggerService.LogInfo($"GetDeletedDoors: Number of not empty openings received for Project Id='{Project?.Id}' LastSpecId='{Project?.LastSpecId}': {braledorElements.Count()}");

            List<OpeningViewModel> modelBraledorElements = [];
            List<string> revitElements = [];

            // Host elements are gathered first, then those of each loaded link. Both calls append
            // to the same two lists.
            CollectHostModelElements(modelIdProvider, braledorElements, modelBraledorElements, revitElements);
            CollectLinkedModelElements(modelIdProvider, braledorElements, modelBraledorElements, revitElements);

            LoggerService.LogInfo($"GetDeletedDoors: modelBraledorElements count: {modelBraledorElements.Count}");
            LoggerService.LogInfo($"GetDeletedDoors: revitElements count: {revitElements.Count}");

            var revitElementsSet = BuildRevitElementsSet(revitElements);
            deletedElements = FindDeletedElements(modelBraledorElements, revitElementsSet);
        }
        catch (Exception e)
        {
            LoggerService.LogInfo($"Deleted doors are not detected: {e.Message}");
            deletedElements = [];
        }

        LoggerService.LogInfo(
            $"Detected {deletedElements.Count} deleted openings");
        // The count is stored even when detection failed, in which case it is zero.
        Summary.NumberDeletedDoorsDetected = deletedElements.Count;

        return ConvertToTableData(deletedElements);
    }

    /// <summary>
    /// Adds the Braledor openings tagged with the host's model id. It then adds one key per
    /// matching family instance in the whole host document, not only in the schedules, in the form
    /// "modelId:UniqueId", such as "M1:abc".
    /// </summary>
    private void CollectHostModelElements(ModelIdProvider modelIdProvider,
        IEnumerable<OpeningViewModel> braledorElements,
        List<OpeningViewModel> modelBraledorElements,
        List<string> revitElements)
    {
        string hostBraledorModelId = modelIdProvider.GetModelId(Document.Title);
        modelBraledorElements.AddRange(braledorElements.Where(e => e.ExchangeTypeId == hostBraledorModelId).ToList());
        revitElements.AddRange(new FilteredElementCollector(Document)
            .OfClass(typeof(FamilyInstance))
            .WherePasses(ParameterService.CategoryFilter)
            .Cast<FamilyInstance>()
            .Select(door => $"{hostBraledorModelId}:{door.UniqueId}"));
    }

    private void CollectLinkedModelElements(ModelIdProvider modelIdProvider,
        IEnumerable<OpeningViewModel> braledorElements,
        List<OpeningViewModel> modelBraledorElements,
        List<string> revitElements)
    {
        // Only loaded, non-nested links are considered. Grouping by type id means each linked
        // model is processed once, however many times it is placed.
        foreach (var type in new FilteredElementCollector(Document)
                     .OfClass(typeof(RevitLinkInstance))
                     .Cast<RevitLinkInstance>()
                     .Where(instance => instance.GetLinkDocument() != null
                                        && !((RevitLinkType)Document.GetElement(instance.GetTypeId()))
                                        .IsNestedLink
                     )
                     .ToList()
                     .GroupBy(i => i.GetTypeId()))
        {
            ProcessLinkedType(type, modelIdProvider, braledorElements, modelBraledorElements, revitElements);
        }
    }

    /// <summary>
    /// Handles one linked model. It adds the Braledor openings tagged with that model's id and a
    /// "modelId:UniqueId" key for each matching family instance in the linked document. An error is
    /// logged and skips only this link.
    /// </summary>
    private void ProcessLinkedType(IGrouping<ElementId, RevitLinkInstance> type,
        ModelIdProvider modelIdProvider,
        IEnumerable<OpeningViewModel> braledorElements,
        List<OpeningViewModel> modelBraledorElements,
        List<string> revitElements)
    {
        RevitLinkInstance revitLinkInstance = type.FirstOrDefault();
        try
        {
            LoggerService.LogInfo(
                "GetDeletedDoors: Get elements from Linked type: " +
                (revitLinkInstance != null ? revitLinkInstance.Name : type.Key.ToString())
            );
            RevitLinkType currentLinkedType =
                (RevitLinkType)Document.GetElement(revitLinkInstance?.GetTypeId());
            Document linkedDocument =
                revitLinkInstance?.GetLinkDocument();

            // A link whose type or document cannot be resolved contributes nothing, so its
            // openings are never reported as deleted.
            if (currentLinkedType != null && linkedDocument != null)
            {
                string linkedBraledorModelId = modelIdProvider.GetModelId(linkedDocument.Title);
                modelBraledorElements.AddRange(
                    braledorElements.Where(e => e.ExchangeTypeId == linkedBraledorModelId).ToList());
                revitElements.AddRange(new FilteredElementCollector(linkedDocument)
                    .OfClass(typeof(FamilyInstance))
                    .WherePasses(ParameterService.CategoryFilter)
                    .Cast<FamilyInstance>()
                    .Select(door => $"{linkedBraledorModelId}:{door.UniqueId}"));
            }
        }
        catch (Exception e)
        {
            LoggerService.LogException(e);
        }
    }

    /// <summary>
    /// Wraps each key in StringWithIgnoreCaseComparer, so lookups use that wrapper's equality
    /// rather than plain string equality. Repeated keys are stored once.
    /// </summary>
    private HashSet<StringWithIgnoreCaseComparer> BuildRevitElementsSet(List<string> revitElements)
    {
        HashSet<StringWithIgnoreCaseComparer> revitElementsSet = [];
        foreach (string revitElement in revitElements)
        {
            var wrappedString = new StringWithIgnoreCaseComparer(revitElement);
            if (!(revitElementsSet.Contains(wrappedString)))
            {
                revitElementsSet.Add(wrappedString);
            }
        }
        return revitElementsSet;
    }

    /// <summary>
    /// An opening counts as deleted when its RevitId has no matching key among the current
    /// elements. It therefore matches only if RevitId uses the same "modelId:UniqueId" form.
    /// Openings with an empty ExchangeElementId or ExchangeTypeId are never reported.
    /// </summary>
    private List<OpeningViewModel> FindDeletedElements(List<OpeningViewModel> modelBraledorElements,
        HashSet<StringWithIgnoreCaseComparer> revitElementsSet)
    {
        var deletedElements = new List<OpeningViewModel>();
        foreach (OpeningViewModel braledorElement in modelBraledorElements)
        {
            if (string.IsNullOrEmpty(braledorElement.ExchangeElementId)
                || string.IsNullOrEmpty(braledorElement.ExchangeTypeId))
            {
                continue;
            }

            var wrappedString = new StringWithIgnoreCaseComparer(braledorElement.RevitId);
            bool isKeyInSet = revitElementsSet.Contains(wrappedString);

            if (!isKeyInSet)
            {
                deletedElements.Add(braledorElement);
            }
        }
        return deletedElements;
    }

    /// <summary>
    /// Turns the deleted openings into a rectangular string array: one header row plus one row per
    /// opening, six columns each. With no deleted openings, the result is a 1 by 6 array holding
    /// only the header.
    /// </summary>
    private ZenvatroTableData ConvertToTableData(List<OpeningViewModel> deletedElements)
    {
        var table = new List<List<string>>(new List<string>[]
                            {
                                new List<string>
                                {
                                    "braledorId",
                                    "markNumber",
                                    "doorNumber",
                                    "building",
                                    "level",
                                    "area",
                                }
                            });
        table.AddRange(deletedElements.Select(d => new List<string>
        {
            d.RevitId,
            d.MarkNumber,
            d.DoorNumber,
            d.Building,
            d.Level,
            d.Area,
        }).ToList());
        int rowCount = table.Count;
        // The column count comes from the header row. Every data row is built with the same six
        // fields, so indexing each row by it stays in range.
        int columnCount = table.FirstOrDefault().Count;
        var data = new string[rowCount, columnCount];
        for (int i = 0; i < rowCount; i++)
        {
            for (int j = 0; j < columnCount; j++)
            {
                data[i, j] = table[i][j];
            }
        }
        var resultTableData = new ZenvatroTableData()
        {
            Data = data,
        };
        return resultTableData;
    }

    /// <summary>
    /// Raised when the processing of the schedules starts
    /// </summary>
    public event EventHandler SchedulesProcessingStarted;

    /// <summary>
    /// Event on progress change of element processing
    /// </summary>
    public event ProcessingHandler ProcessStatusChanged;
}
