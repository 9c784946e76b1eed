/*
 * The host of the Send wizard (SendView): the project, schedules, submission mode, sheets, linked
 * models, extra files, review, processing and summary steps in that order, the buttons that move
 * between them, and the send itself: the schedules go into one workbook (SchedulesProcessor), the
 * sheets into PDFs (SheetsProcessor), both up to the project (SendExporter), and the outcome into
 * the summary that the report is made from. The processing log records how each stage ended.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using SyvoVex.Models;
using SyvoVex.Models.Persistance;
using SyvoVex.Models.Send;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Common;
using SyvoVex.Services.Common.Persistance;
using SyvoVex.Services.Send;
using SyvoVex.Views.Export;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Export.Commands;
using SyvoVex.Views.Models.Export.ProgressWindow;
using SyvoVex.Views.Models.GuideTour.Send;

namespace SyvoVex.Views.Models.Export
{
    /// <summary>
    /// The order of these members is the order of the wizard pages and carries meaning. Next and
    /// Previous move by adding or subtracting one, StepIndex exposes the number (Project is 0,
    /// Summary is 8), and the button visibilities compare steps with &lt; or ==, so reordering
    /// members changes navigation and which buttons appear.
    /// </summary>
    public enum SendStep
    {
        Project,
        Schedules,
        Printer,
        Sheets,
        LinkedModels,
        Files,
        Review,
        Processing,
        Summary
    }

    /// <summary>
    /// Step drives every button property through OnStepChanged. Each page writes its checks into
    /// Config when it is left (LeaveStep), and Send reads Config to run the schedules, sheets and
    /// sending stages one after another on the calling thread.
    /// </summary>
    public class SendViewModel : INotifyPropertyChanged
    {
        private readonly IBraledorService _braledorService;
        private readonly IUserPreferencesPersistanceService _preferences;
        private readonly Document _document;
        private readonly SendProcessingViewModel _processing;
        /// <summary>
        /// Non-null only while Send() is inside its inner call; CancelCommand reads it to choose
        /// between cancelling the running send and closing the window.
        /// </summary>
        private CancellationTokenSource _cancellation;
        private SendStep _step;
        /// <summary>
        /// Null means the list has not been fetched yet; Projects fills it on first read and
        /// RefreshProjectsCommand sets it back to null.
        /// </summary>
        private List<ProjectModel> _projects;
        private string _sheetFilter;
        private IExportDataSummary _summary;

        /// <summary>
        /// The preferences service is optional: when it is null, LoadPreferences yields an empty
        /// list and Send does not save choices.
        /// </summary>
        public SendViewModel(ExportConfig config, IBraledorService braledorService, IUserPreferencesPersistanceService preferences = null)
        {
            Config = config;
            _braledorService = braledorService;
            _preferences = preferences;
            _document = config.RevitDocument.Document;
            // The sheet and file lists get empty lists when missing, because CheckSelectedSheets,
            // UpdateSheetSelections, Send and SavePreferences call Select, Clear, Count and ToList
            // on them without null checks.
            Config.Sheets ??= [];
            Config.Files ??= [];

            SchedulesViewModel = new SelectSchedulesViewModel(config, _document);
            PrinterSelectionViewModel = new PrinterSelectionViewModel(_document, config, config.OnlineProcess);
            Sheets = config.GetViewSheets().ToList();
            SheetSets = config.GetViewSheetSets().ToList();
            // Takes the document of every Revit link instance; an instance whose link is not
            // loaded gives null and is dropped. Distinct leaves one entry per document when the
            // same model is placed more than once, as compared by the default equality of
            // Document.
            LinkedModelsViewModel = new ReferenceLinkedModelViewModel(new FilteredElementCollector(_document)
                .OfClass(typeof(RevitLinkInstance))
                .Cast<RevitLinkInstance>()
                .Select(instance => instance.GetLinkDocument())
                .Where(linked => linked != null)
                .Distinct()
                .ToList());
            FileSelectionViewModel = new FileSelectionViewModel(config);
            _processing = new SendProcessingViewModel(config);
            // Runs last because it needs Sheets and SheetSets built above; it ticks the sheets and
            // sets that Config already names.
            CheckSelectedSheets();
        }

        public ExportConfig Config { get; }

        public SelectSchedulesViewModel SchedulesViewModel { get; }

        public PrinterSelectionViewModel PrinterSelectionViewModel { get; }

        public ReferenceLinkedModelViewModel LinkedModelsViewModel { get; }

        public FileSelectionViewModel FileSelectionViewModel { get; }

        public ISendStepViewModel ProcessingViewModel => _processing;

        /// <summary>The log of the last send.</summary>
        public SendProcessingLogsViewModel Log => _processing.Status;

        public SendWelcomeWorkflowGuidanceViewModel WelcomeGuidance { get; } = new SendWelcomeWorkflowGuidanceViewModel();

        #region project step
        /// <summary>The projects of the signed-in user, read from the web service on first use.</summary>
        public List<ProjectModel> Projects => _projects ??= _braledorService.GetProjects() ?? [];

        /// <summary>
        /// The project is kept on Config, not here. Setting it reloads the choices saved for that
        /// project, then refreshes the buttons, since CanNext on the Project step depends on
        /// Config.IsValid().
        /// </summary>
        public ProjectModel SelectedProject
        {
            get => Config.Project;
            set
            {
                Config.Project = value;
                ApplySavedPreferences();
                OnPropertyChanged(nameof(SelectedProject));
                OnStepChanged();
            }
        }

        /// <summary>Whether the choices of this send are kept for the next send to the project.</summary>
        public bool IsSaveUserPreferences { get; set; }

        /// <summary>
        /// A new command object is built on each read. Clearing the cache makes the bound list's
        /// next read of Projects call GetProjects again.
        /// </summary>
        public ICommand RefreshProjectsCommand => new Command(_ =>
        {
            _projects = null;
            OnPropertyChanged(nameof(Projects));
        });
        #endregion

        #region sheets step
        /// <summary>The printable sheets of the current model; the checked ones are sent.</summary>
        public List<ViewSheetModel> Sheets { get; }

        public List<ViewSheetSetModel> SheetSets { get; }

        /// <summary>Hides the sheets whose name does not hold the text (any case).</summary>
        public string SheetFilter
        {
            get => _sheetFilter;
            set
            {
                // Only visibility changes; a checked sheet that the filter hides stays checked and
                // is still sent. For example, "a1" shows "A101 - Plan" because the match ignores
                // case, and a null or empty filter shows every sheet.
                _sheetFilter = value;
                foreach (var sheet in Sheets)
                {
                    sheet.NodeVisibility = string.IsNullOrEmpty(value) || sheet.Name.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                }
                OnPropertyChanged(nameof(SheetFilter));
            }
        }

        /// <summary>
        /// Only the check marks change here; Config.Sheets is rebuilt from them when the Sheets
        /// step is left (UpdateSheetSelections).
        /// </summary>
        public ICommand ClearSheetsCommand => new Command(_ =>
        {
            foreach (var sheet in Sheets) sheet.IsChecked = false;
            foreach (var set in SheetSets) set.IsChecked = false;
        });
        #endregion

        #region steps
        public SendStep Step
        {
            get => _step;
            // Private, so Step changes only through Next, Previous and Send; each change notifies
            // Step, StepIndex and every button property.
            private set
            {
                _step = value;
                OnPropertyChanged(nameof(Step));
                OnPropertyChanged(nameof(StepIndex));
                OnStepChanged();
            }
        }

        public int StepIndex => (int)Step;

        /// <summary>
        /// The Project step needs a valid configuration, and the Schedules step defers to its own
        /// page. From Review on there is no Next: Review sends with the Send button, and the last
        /// two steps follow the send.
        /// </summary>
        public bool CanNext => Step switch
        {
            SendStep.Project => Config.IsValid(),
            SendStep.Schedules => SchedulesViewModel.CanNext,
            SendStep.Review or SendStep.Processing or SendStep.Summary => false,
            _ => true
        };

        /// <summary>
        /// No going back from the first step, or once the send has started or finished.
        /// </summary>
        public bool CanPrevious => Step is not (SendStep.Project or SendStep.Processing or SendStep.Summary);

        public Visibility NextVisibility => Step < SendStep.Review ? Visibility.Visible : Visibility.Collapsed;

        public Visibility PreviousVisibility => CanPrevious ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Cancel stays visible during Processing so a running send can be stopped; on Summary it
        /// gives way to Close.
        /// </summary>
        public Visibility CancelVisibility => Step < SendStep.Summary ? Visibility.Visible : Visibility.Collapsed;

        public Visibility SendVisibility => Step == SendStep.Review ? Visibility.Visible : Visibility.Collapsed;

        public Visibility ReportVisibility => Step == SendStep.Summary ? Visibility.Visible : Visibility.Collapsed;

        public Visibility CloseVisibility => Step == SendStep.Summary ? Visibility.Visible : Visibility.Collapsed;

        public bool IsOnline => Config.OnlineProcess;

        public bool IsOffline => !Config.OnlineProcess;

        public bool ShowGuidance => GuideTourSettings.GuideTourSettings.Default.IsShowGuideTourOnSendView;

        public ICommand NextCommand => new Command(_ => Next());

        public ICommand PreviousCommand => new Command(_ => Previous());

        public ICommand SendCommand => new Command(_ => Send());

        /// <summary>Stops a running send; otherwise closes the window.</summary>
        public ICommand CancelCommand => new Command(o =>
        {
            // While a send runs, Cancel only requests cancellation and leaves the window open; the
            // stages stop at their next token check.
            if (_cancellation != null)
            {
                SendCancellationLog.Requested("send window");
                _cancellation.Cancel();
                return;
            }

            (o as Window)?.Close();
        });

        public ICommand CloseCommand => new Command(o => (o as Window)?.Close());

        /// <summary>Saves the report of the last send.</summary>
        public ICommand ReportCommand => new ReportCommand(Summary, _braledorService, "Send");

        /// <summary>
        /// The setter also raises ReportCommand, because that command is built from the current
        /// Summary on each read and must be rebuilt after a send.
        /// </summary>
        public IExportDataSummary Summary
        {
            get => _summary;
            private set
            {
                _summary = value;
                OnPropertyChanged(nameof(Summary));
                OnPropertyChanged(nameof(ReportCommand));
            }
        }

        /// <summary>
        /// Does nothing when CanNext is false, so Review and the later steps cannot be passed by
        /// Next.
        /// </summary>
        public void Next()
        {
            if (!CanNext)
            {
                return;
            }

            // The page being left writes its checks into Config before Step changes.
            LeaveStep();
            var next = Step + 1;
            // Skips forward over pages not needed. For example, from Schedules, with the printer
            // step skipped, PDF printing skipped and no loaded links, it passes Printer, Sheets
            // and LinkedModels and lands on Files, or on Review if file selection is skipped too.
            // The loop stops at Review, which is never skipped.
            while (next < SendStep.Review && IsSkipped(next))
            {
                next++;
            }
            Step = next;
        }

        public void Previous()
        {
            if (!CanPrevious)
            {
                return;
            }

            LeaveStep();
            var previous = Step - 1;
            // Mirrors Next; the loop stops at Project, which is never skipped.
            while (previous > SendStep.Project && IsSkipped(previous))
            {
                previous--;
            }
            Step = previous;
        }

        /// <summary>Sheets go when PDFs are printed, extra files when they are not skipped, linked models when there are some.</summary>
        private bool IsSkipped(SendStep step) => step switch
        {
            SendStep.Printer => PrinterSelectionViewModel.SkipStep,
            SendStep.Sheets => Config.SkipPDFPrinting,
            SendStep.LinkedModels => LinkedModelsViewModel.LinkedDocuments.Count == 0,
            SendStep.Files => Config.SkipFileSelection,
            _ => false
        };

        /// <summary>
        /// Only these four pages hold checks that must be copied into Config. The project is
        /// applied as soon as it is chosen, through SelectedProject.
        /// </summary>
        private void LeaveStep()
        {
            switch (Step)
            {
                case SendStep.Schedules:
                    SchedulesViewModel.UpdateSelections();
                    break;
                case SendStep.Printer:
                    PrinterSelectionViewModel.UpdateSelections();
                    break;
                case SendStep.Sheets:
                    UpdateSheetSelections();
                    break;
                case SendStep.LinkedModels:
                    UpdateLinkedModels();
                    break;
            }
        }
        #endregion

        /// <summary>The checked sheets and the sheets of the checked sets go into the configuration.</summary>
        public void UpdateSheetSelections()
        {
            // A sheet is sent if it is checked itself or belongs to a checked set. For example,
            // with set A holding sheets 10 and 11 and sheet 12 checked, Config.Sheets becomes 10,
            // 11 and 12, in the order of Sheets. Set members that are not in Sheets are not added.
            var setSheetIds = new HashSet<ElementId>(SheetSets.Where(set => set.IsChecked)
                .SelectMany(set => set.GetViewSet().OfType<ViewSheet>())
                .Select(sheet => sheet.Id));
            // The list is rebuilt from scratch, so sheets unchecked since an earlier visit are
            // dropped.
            Config.Sheets.Clear();
            foreach (var sheet in Sheets.Where(sheet => sheet.IsChecked || setSheetIds.Contains(sheet.SheetId)))
            {
                Config.Sheets.Add(sheet);
            }
            Config.SheetSetNames = SheetSets.Where(set => set.IsChecked).Select(set => set.Name).ToList();
        }

        /// <summary>The main model and the checked linked models are the models the data is taken from.</summary>
        public void UpdateLinkedModels()
        {
            // Config.Models always starts with the main document, followed by the checked links;
            // ReferenceFromLinkedModel is true only when at least one link is checked.
            var checkedModels = LinkedModelsViewModel.LinkedDocuments.Where(model => model.IsChecked).ToList();
            Config.LinkedModels = checkedModels.Select(model => model.GetDoc()).ToList();
            Config.ReferenceFromLinkedModel = checkedModels.Count > 0;
            Config.Models = new List<LinkedDocumentViewModel> { new LinkedDocumentViewModel(_document) };
            Config.Models.AddRange(checkedModels);
        }

        /// <summary>
        /// The reverse of UpdateSheetSelections: sheets are matched by SheetId and sets by name.
        /// When SheetSetNames is null, every set ends up unchecked.
        /// </summary>
        private void CheckSelectedSheets()
        {
            var selected = new HashSet<ElementId>(Config.Sheets.Select(sheet => sheet.SheetId));
            foreach (var sheet in Sheets)
            {
                sheet.IsChecked = selected.Contains(sheet.SheetId);
            }
            foreach (var set in SheetSets)
            {
                set.IsChecked = Config.SheetSetNames?.Contains(set.Name) == true;
            }
        }

        #region user preferences
        /// <summary>The choices saved for the chosen project (or offline) are checked again.</summary>
        private void ApplySavedPreferences()
        {
            // Without a project there is no key to look up; this happens when SelectedProject is
            // set to null.
            if (Config.Project == null)
            {
                return;
            }

            var key = PreferencesKey();
            // Takes the first Send record whose key matches the current user and project, or the
            // offline key.
            var saved = LoadPreferences().FirstOrDefault(p => p.Type == UserPreferencesType.Send && p.Key?.SameKey(key) == true);
            if (saved?.SendPreferences == null)
            {
                return;
            }

            // The schedule tree is reloaded and the sheet checks recomputed, so the pages show the
            // saved choices and not the earlier ones.
            Config.ApplyUserPreferences(saved, SchedulesViewModel);
            SchedulesViewModel.LoadScheduleTreeViewNodes();
            CheckSelectedSheets();
        }

        /// <summary>Keeps the choices of this send in the model, in place of the ones saved for the same project.</summary>
        private void SavePreferences()
        {
            // Read, modify, write: records of other types or projects are kept, and the Send
            // record for this key is replaced by the current choices. Sheet ids are stored as
            // integer strings through RevitApiHelper.GetIntValue.
            var key = PreferencesKey();
            var all = LoadPreferences();
            all.RemoveAll(p => p.Type == UserPreferencesType.Send && p.Key?.SameKey(key) == true);
            all.Add(new UserPreferencesPersistanceModel
            {
                Key = key,
                Type = UserPreferencesType.Send,
                SendPreferences = new SendPreferencesModel
                {
                    SelectedSchedules = Config.Schedules.Select(schedule => schedule.UniqueId).ToList(),
                    SelectedSheetIds = Config.Sheets.Select(sheet => RevitApiHelper.GetIntValue(sheet.SheetId).ToString()).ToList(),
                    SheetSetNames = Config.SheetSetNames ?? [],
                    AddedFiles = Config.Files.ToList()
                }
            });
            _preferences.Save(_document, JsonConvert.SerializeObject(all), Config.FailuresPreprocessor);
        }

        private List<UserPreferencesPersistanceModel> LoadPreferences()
        {
            // A missing service or empty stored text gives an empty list. The key converter is
            // passed because Key is an interface that the JSON reader cannot build on its own.
            var json = _preferences?.Load(_document);
            return string.IsNullOrEmpty(json)
                ? []
                : JsonConvert.DeserializeObject<List<UserPreferencesPersistanceModel>>(json, new UserPreferenceKeyConverter()) ?? [];
        }

        /// <summary>
        /// Online records are keyed by user id and project id, with 0 when no project is chosen;
        /// offline uses one shared key.
        /// </summary>
        private IUserPreferencePersistanceKey PreferencesKey() => Config.OnlineProcess
            ? new OnlineUserPreferencePersistanceKey(_braledorService.UserId?.ToString(), Config.Project?.Id ?? 0)
            : new OfflineUserPreferencePersistanceKey();
        #endregion

        /// <summary>Runs the send from the processing step and then shows the summary.</summary>
        public void Send()
        {
            // The send starts only from Review, where the Send button is shown.
            if (Step != SendStep.Review)
            {
                return;
            }

            // Processing is set first so the log page is shown. The inner Send runs synchronously;
            // the token source is then disposed and cleared, so Cancel closes the window again,
            // and the wizard moves to Summary.
            Step = SendStep.Processing;
            using (_cancellation = new CancellationTokenSource())
            {
                Send(_cancellation.Token);
            }
            _cancellation = null;
            Step = SendStep.Summary;
        }

        /// <summary>
        /// Sends the schedules as one workbook, the sheets as PDFs and the checked extra files to the
        /// chosen project, keeps that project as the model's last one (its owner's email only when it was
        /// the last one already) and returns the summary. A cancel stops it between stages and is logged.
        /// </summary>
        public IExportDataSummary Send(CancellationToken cancellationToken)
        {
            // The pages are read again here so that Config is current even when this overload is
            // called directly. With PDF printing skipped, Config.Sheets is emptied, so the sheets
            // stage does not run and the start log reports 0 sheets.
            SchedulesViewModel.UpdateSelections();
            if (!Config.SkipPDFPrinting)
            {
                UpdateSheetSelections();
            }
            else
            {
                Config.Sheets.Clear();
            }
            // Models is null only when the LinkedModels step was never left; filling it here puts
            // at least the main model in.
            if (Config.Models == null)
            {
                UpdateLinkedModels();
            }

            // Choices are saved before any stage runs, so they are kept even when the send fails
            // or is cancelled.
            if (IsSaveUserPreferences && _preferences != null)
            {
                SavePreferences();
            }

            SendCancellationLog.Reset();
            var summary = new SimpleExportDataSummary(_document.Title, Config);
            var log = _processing.Status;
            var total = Stopwatch.StartNew();
            _processing.Title = Config.Project?.Name;
            LoggerService.LogInfo($"SEND: started: {Config.Schedules.Count} schedules, {Config.Sheets.Count} sheets, project [{Config.Project?.Id}].");

            // The stages run in order: schedules, sheets (only when there are sheets), then
            // sending. An exception in any stage skips the rest; Finish then closes the stage
            // still open, and does nothing when none is open.
            try
            {
                var stage = Stopwatch.StartNew();
                log.Start("schedules");
                var schedulesProcessor = new SchedulesProcessor(_braledorService)
                {
                    Document = _document,
                    Project = Config.Project,
                    Schedules = Config.Schedules.ToList(),
                    AdditionalFiles = Config.SkipFileSelection ? [] : Config.GetSelectedFiles().ToList(),
                    Summary = summary
                };
                schedulesProcessor.ProcessStatusChanged += log.Report;
                // ToList runs the schedules stage now; the files it returns are the ones the
                // sending stage uploads.
                var files = schedulesProcessor.Process(cancellationToken).ToList();
                summary.SchedulesTimeElapsed = stage.Elapsed;
                log.Finish(ProgressLogState.Done, $"{summary.Schedules.Count} schedules, {summary.TotalNumberOfOpenings} openings");

                if (Config.Sheets.Count > 0)
                {
                    stage.Restart();
                    log.Start("sheets");
                    var sheetsProcessor = new SheetsProcessor
                    {
                        Document = _document,
                        Sheets = Config.Sheets.ToList(),
                        Summary = summary
                    };
                    sheetsProcessor.ProcessStatusChanged += log.Report;
                    sheetsProcessor.ProcessStatusChangedInvoke += log.Report;
                    // A baseline for this stage: it is marked Failed if ErrorOccured fired during
                    // it, for example when the count goes from 1 to 2, or if any generated PDF is
                    // not marked exported.
                    var failures = summary.FailuresCount;
                    sheetsProcessor.ErrorOccured += (_, _) => summary.FailuresCount++;
                    summary.PDFFilesGenerated = sheetsProcessor.Process(cancellationToken).ToList();
                    // Pairs the summary's sheet entries with Config.Sheets by position, stopping
                    // at the shorter list, so both must be in the same order.
                    foreach (var (data, sheet) in summary.Sheets.Zip(Config.Sheets))
                    {
                        data.IsExportSuccessful = sheet.IsExportSuccessful;
                    }
                    summary.SheetsTimeElapsed = stage.Elapsed;
                    log.Finish(summary.FailuresCount > failures || summary.PDFFilesGenerated.Any(file => !file.IsExportSuccessful)
                        ? ProgressLogState.Failed
                        : ProgressLogState.Done, $"{summary.PDFFilesGenerated.Count} PDF files");
                }

                stage.Restart();
                log.Start("sending");
                // Counts only this stage's failures. For example, 2 before and 3 after with 0
                // blocked files gives 1, which marks the stage Failed.
                var earlierFailures = summary.FailuresCount;
                var exporter = new SendExporter(_braledorService)
                {
                    Document = _document,
                    Project = Config.Project,
                    ProjectNote = Config.Comment,
                    Files = files,
                    OnlineExport = Config.OnlineProcess,
                    OfflineFolder = Constants.OutputDirectory,
                    Summary = summary
                };
                exporter.ProcessStatusChanged += log.Report;
                exporter.Export(cancellationToken);
                summary.SendingTimeElapsed = stage.Elapsed;
                // A cancel requested while Export ran is turned into the Canceled path here, so
                // the stage is logged as Canceled and PreviouslySubmittedSchedules is left
                // unchanged.
                cancellationToken.ThrowIfCancellationRequested();
                log.Finish(summary.FailuresCount - earlierFailures + summary.BlockedFilesCount > 0 ? ProgressLogState.Failed : ProgressLogState.Done,
                    $"{summary.FailuresCount - earlierFailures} failures, {summary.BlockedFilesCount} blocked files");

                // The submitted schedules are recorded only for an online send in which at least
                // one file went through.
                if (Config.OnlineProcess && files.Any(file => file.IsExportSuccessful))
                {
                    Config.PreviouslySubmittedSchedules = Config.Schedules.Select(schedule => schedule.UniqueId).ToList().AsReadOnly();
                }
            }
            catch (OperationCanceledException)
            {
                // Marks the stage that was open when the token fired; the stages after it never
                // start.
                SendCancellationLog.Stopped("send view");
                log.Finish(ProgressLogState.Canceled);
            }
            catch (Exception e)
            {
                // Any other error is logged, counted as one more failure in the summary, and its
                // message is written on the open stage's record.
                LoggerService.LogException(e);
                summary.FailuresCount++;
                log.Finish(ProgressLogState.Failed, e.Message);
            }

            // Runs after success, failure or cancel alike. The stored owner email is kept when the
            // same project was already the last one; otherwise the project's contact email is
            // stored.
            if (Config.Project != null)
            {
                var lastProject = LastProjectPersistanceSchema.Load(_document);
                LastProjectPersistanceSchema.Save(_document, Config.Project.Id, Config.Project.Name,
                    Config.Project.Id == lastProject.ProjectId ? lastProject.ProjectOwnerEmail : Config.Project.ContactEmail, null);
            }

            // Covers the time from the start of the schedules stage through saving the last
            // project; saving preferences comes before it and is not counted.
            summary.TimeElapsed = total.Elapsed;
            // Setting Summary also refreshes ReportCommand, so the report uses this send's
            // outcome.
            Summary = summary;
            return summary;
        }

        private void OnStepChanged()
        {
            // Every property that depends on Step or on Config's validity is listed here; a new
            // property of that kind must be added to this list, or its bindings will not refresh.
            foreach (var name in new[] { nameof(CanNext), nameof(CanPrevious), nameof(NextVisibility), nameof(PreviousVisibility),
                         nameof(CancelVisibility), nameof(SendVisibility), nameof(ReportVisibility), nameof(CloseVisibility) })
            {
                OnPropertyChanged(name);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
