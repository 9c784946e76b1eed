/*
 * Runs a six-step retrieval wizard and then the retrieval it sets up. The constructor builds a
 * fixed list of step view models that all share one config, so a choice made in one step is read
 * by later steps and by Retrieve. Next, Previous and Retrieve move an index through that list via
 * MoveTo, which skips the new-schedule or the schedules step depending on the retrieval option.
 * Retrieve creates the parameters and adds them to schedules in one transaction. It then reads the
 * newest retrieval workbook and writes values into door instances matched by unique id in a second
 * transaction, building the report. Report is set only by Retrieve, so SaveReport and
 * ViewReportCommand export whatever the last Retrieve produced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using ZenvatroPlugin.Application.API.Abstract.Services;
using SyvoVex.Models;
using SyvoVex.Models.AdvRetrieve;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Classes.AdvRetrieve;
using SyvoVex.Services.Common;
using SyvoVex.Views.AdvRetrieve;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Export;
using SyvoVex.Views.Models.Import;
using SyvoVex.Views.Models.StaticSchedule.Commands;

namespace SyvoVex.Views.Models.AdvRetrieve
{
    /// <summary>
    /// Host of the Advanced Retrieve window: walks its steps (project, retrieval option, new schedule or existing
    /// schedules, data options, report) and runs the retrieval: the Braledor parameters chosen by the data options are
    /// added to the doors and to the new or chosen door schedules, and filled from the retrieval workbook.
    /// </summary>
    public class AdvRetrieveWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>The shared parameter each data-option group fills.</summary>
        private static readonly Dictionary<AdvRetrieveParameter.EnumCode, string> ParameterNames = new Dictionary<AdvRetrieveParameter.EnumCode, string>
        {
            { AdvRetrieveParameter.EnumCode.HWSetNumber, "ZENVATRO Hardware Set" },
            { AdvRetrieveParameter.EnumCode.HWSetOriginalId, "ZENVATRO Hardware Original Id" },
            { AdvRetrieveParameter.EnumCode.Products, AdvRetrieveParameter.Get(AdvRetrieveParameter.EnumCode.Products).Name },
            { AdvRetrieveParameter.EnumCode.Notes, AdvRetrieveParameter.Get(AdvRetrieveParameter.EnumCode.Notes).Name },
            { AdvRetrieveParameter.EnumCode.Elec, AdvRetrieveParameter.Get(AdvRetrieveParameter.EnumCode.Elec).Name },
        };

        private readonly Document _document;
        private readonly IBraledorService _braledorService;
        private readonly IConfigurationManager _configurationManager;
        /// <summary>
        /// Fixed wizard order, indices 0 to 5: project, retrieval option, new schedule, schedules,
        /// data options, report. Index Count-2 (4) is the last one Next can reach, and Count-1 (5)
        /// is reached only through Retrieve.
        /// </summary>
        private readonly List<IStepViewModel> _steps;
        /// <summary>
        /// Index into _steps of the step on screen; only MoveTo changes it.
        /// </summary>
        private int _stepIndex;

        /// <summary>
        /// The project, new-schedule, schedules and report steps are kept as properties because
        /// navigation and Retrieve compare against them or call into them; the other two steps are
        /// reached only through the list.
        /// </summary>
        public AdvRetrieveWindowViewModel(AdvRetrieveConfig config, Document document, IBraledorService braledorService, IConfigurationManager configurationManager)
        {
            Config = config;
            _document = document;
            _braledorService = braledorService;
            _configurationManager = configurationManager;
            // Every step gets the same config instance, which is how selections flow from step to
            // step and into Retrieve.
            ProjectStep = new SelectProjectViewModel(config, document, braledorService);
            NewScheduleStep = new CreateNewScheduleViewModel(config, document);
            SchedulesStep = new SelectSchedulesViewModel(config, document);
            ReportStep = new ReportViewModel(config);
            _steps = new List<IStepViewModel>
            {
                ProjectStep,
                new SelectRetrievalOptionsViewModel(config, document),
                NewScheduleStep,
                SchedulesStep,
                new SelectDataOptionsViewModel(config, document),
                ReportStep
            };
        }

        public AdvRetrieveConfig Config { get; }
        internal SelectProjectViewModel ProjectStep { get; }
        public CreateNewScheduleViewModel NewScheduleStep { get; }
        public SelectSchedulesViewModel SchedulesStep { get; }
        public ReportViewModel ReportStep { get; }
        public AdvRetrieveReport Report { get; private set; }
        public IStepViewModel CurrentStep => _steps[_stepIndex];

        /// <summary>The data-options step is the last before the report: Retrieve is offered there.</summary>
        public Visibility RetrieveVisibility => _stepIndex == _steps.Count - 2 ? Visibility.Visible : Visibility.Collapsed;

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand NextCommand => new Command(o =>
        {
            // Leaving the project step commits its selection, so later steps and Retrieve see the
            // chosen project in Config.
            if (CurrentStep == ProjectStep)
                ProjectStep.SaveSelectionCommand.Execute(o);
            // Direction +1 makes MoveTo skip forward past a schedule step the retrieval option
            // excludes.
            MoveTo(_stepIndex + 1, +1);
        }, o => CurrentStep.CanNext && _stepIndex < _steps.Count - 2);

        /// <summary>
        /// Direction -1 skips backward. For example, with the New option, Previous from data
        /// options (4) passes the skipped schedules step (3) and lands on the new-schedule step
        /// (2).
        /// </summary>
        public ICommand PreviousCommand => new Command(o => MoveTo(_stepIndex - 1, -1), o => CurrentStep.CanPrevious && _stepIndex > 0);

        public ICommand RetrieveCommand => new Command(o =>
        {
            // Retrieve runs to completion on the calling thread before the wizard jumps to the
            // report step.
            Retrieve();
            MoveTo(_steps.Count - 1, +1);
        });

        public ICommand CancelCommand => new Command(o =>
        {
            // The metric records the type of the step the user left from.
            _braledorService.LogWizardCancelledMetric("Advanced Retrieve", CurrentStep.GetType().Name, Config.ProjectId);
            (o as Window)?.Close();
        });

        public ICommand ViewReportCommand => new Command(o =>
        {
            _braledorService.LogReportClickMetric("Advanced Retrieve", Config.ProjectId);
            // Each click writes a new timestamped workbook; it is opened only when a program is
            // associated with its extension.
            var path = SaveReport(Constants.OutputDirectory);
            if (SystemService.HasAssociatedProgram(path))
                ProcessHelper.StartProcess(path);
        });

        public ICommand CloseCommand => new Command(o => (o as Window)?.Close());

        /// <summary>
        /// The new-schedule step is only for the New option, the schedules step only for the Existing option.
        /// </summary>
        private bool Skipped(IStepViewModel step) =>
            step == NewScheduleStep && Config.RetrievalOption != AdvRetrieveRetrievalOption.New ||
            step == SchedulesStep && Config.RetrievalOption != AdvRetrieveRetrievalOption.Existing;

        private void MoveTo(int index, int direction)
        {
            // Only the new-schedule and schedules steps can be skipped, and they sit between steps
            // 1 and 4, so the walk always stops inside the list. With the Model option, Next from
            // step 1 skips 2 and 3 and lands on 4.
            while (Skipped(_steps[index]))
                index += direction;
            _stepIndex = index;
            // The tree is rebuilt on every entry, so its checks mirror Config.Schedules, including
            // the schedules Retrieve wrote back there.
            if (CurrentStep == SchedulesStep)
                SchedulesStep.LoadScheduleTreeViewNodes();
            OnPropertyChanged(nameof(CurrentStep));
            // RetrieveVisibility depends on the index, so it must be re-announced with
            // CurrentStep.
            OnPropertyChanged(nameof(RetrieveVisibility));
        }

        /// <summary>
        /// Adds the chosen Braledor parameters to the doors and schedules and writes the workbook's values into the doors.
        /// </summary>
        public AdvRetrieveReport Retrieve()
        {
            // The field checklist for the chosen detail level, as pairs of field name and checked
            // flag.
            var options = Config.DataOptionsSelection.DataOptionsBySets[Config.DataOptionsSelection.DetailLevel];
            bool IsChecked(string name) => options.Any(o => o.Key == name && o.Value);
            // The hardware-set number group is always written. Any other group is written when at
            // least one of its fields is checked. For example, if only a Notes field is checked,
            // the chosen groups are HWSetNumber and Notes.
            var chosen = ParameterNames.Keys
                .Where(code => code == AdvRetrieveParameter.EnumCode.HWSetNumber || AdvRetrieveDataOptionSet.GetFieldsInParameter(code).Any(f => IsChecked(f.Name)))
                .ToList();

            // Ensures the parameters exist in the document before the name lookup below; the out
            // result is discarded.
            ParameterService.CreateAdvParameters(_document, out _, Config.FailuresPreprocessor);
            // Each chosen group maps to the first shared parameter element with the matching name,
            // or null if there is none. Null entries are left out both when adding to schedules
            // and when writing values.
            var parameters = chosen.ToDictionary(code => code, code => new FilteredElementCollector(_document)
                .OfClass(typeof(SharedParameterElement)).Cast<SharedParameterElement>()
                .FirstOrDefault(p => p.Name == ParameterNames[code]));
            // The schedule transaction is committed before the workbook is read and the door
            // values are written.
            var schedules = AddToSchedules(parameters.Values.Where(p => p != null).ToList());

            // One entry per sheet: sheet name and its rows.
            var workbook = ReadWorkbook();
            // Hardware sets come only from the first sheet that parses as valid set data. Without
            // one, the list is empty and every set-dependent value below comes back null, except
            // Notes, which becomes an empty string.
            var hwSets = workbook.Select(s => new HWSetsScheduleModel(s.Value)).FirstOrDefault(m => m.IsDataValid())?.HWSets.Values.ToList()
                         ?? new List<HWSetsScheduleModel.HWSet>();
            // Every valid sheet contributes its doors, so doors from several sheets are processed
            // together.
            var zenvatroDoors = workbook.Select(s => new BraledorScheduleModel(s.Key, s.Value)).Where(m => m.IsDataValid()).SelectMany(m => m.Doors).ToList();
            // Only door instances of this document are searched, keyed by UniqueId; nothing in
            // linked models is updated.
            var doors = new FilteredElementCollector(_document).OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_Doors)
                .Cast<FamilyInstance>().ToDictionary(d => d.UniqueId);
            var updated = new List<AdvRetrieveOpeningData>();
            var notLocated = new List<AdvRetrieveOpeningData>();

            using (var t = new Transaction(_document, "Advanced Retrieve"))
            {
                t.Start();
                foreach (var zenvatroDoor in zenvatroDoors)
                {
                    var opening = new AdvRetrieveOpeningData { DoorNumber = zenvatroDoor.MarkNumber, ModelName = _document.Title, Changes = new List<AdvRetrieveParameterChange>() };
                    // A workbook door without a unique id, or with no matching door in the model,
                    // is reported as not located and nothing is written for it.
                    if (zenvatroDoor.UniqueId == null || !doors.TryGetValue(zenvatroDoor.UniqueId, out var door))
                    {
                        notLocated.Add(opening);
                        continue;
                    }
                    opening.ElementId = door.Id.ToString();
                    // Null when the workbook has no set with this door's number.
                    var hwSet = hwSets.FirstOrDefault(s => s.Number == zenvatroDoor.HardwareSet);
                    foreach (var (code, parameterElement) in parameters.Where(p => p.Value != null))
                    {
                        var parameter = door.get_Parameter(parameterElement.GetDefinition());
                        var value = Value(code, zenvatroDoor, hwSet, options);
                        // A door lacking the parameter, or a group with no value, is skipped
                        // without recording a change.
                        if (parameter == null || value == null)
                            continue;
                        // The old display value is captured before Set overwrites it.
                        var change = new AdvRetrieveParameterChange { Parameter = parameterElement.Name, OldValue = parameter.AsValueString() ?? string.Empty };
                        // Integer storage, such as a yes/no parameter, is set to 1 only for the
                        // exact text "Yes", so "No" or any other text gives 0. Other storage types
                        // receive the text itself.
                        bool set = parameter.StorageType == StorageType.Integer ? parameter.Set(value == "Yes" ? 1 : 0) : parameter.Set(value);
                        // Only successful writes are recorded.
                        if (set)
                        {
                            change.NewValue = value;
                            opening.Changes.Add(change);
                        }
                    }
                    // A located door counts as updated even when none of its parameters changed.
                    updated.Add(opening);
                }
                t.Commit();
            }

            // Counts are stored as strings. The linked-models list is always empty because only
            // this document's doors are searched.
            Report = new AdvRetrieveReport
            {
                TransactionDate = DateTime.Now.ToString(),
                ZenvatroProjectName = Config.Project?.Name,
                SubmittedBy = Environment.UserName,
                ModelName = _document.Title,
                UpdatedNumber = updated.Count.ToString(),
                NotLocatedNumber = notLocated.Count.ToString(),
                SchedulesSelected = schedules.Select(s => s.Name).ToList(),
                UpdatedOpenings = updated,
                NotLocatedOpenings = notLocated,
                LinkedModelsNotUpdated = new List<KeyValuePair<string, List<AdvRetrieveOpeningData>>>()
            };
            // Feeds the report step's tree with the two groups of openings.
            ReportStep.ReportOpeningTreeViewNodes = new List<ReportOpeningTreeViewNode>
            {
                new ReportOpeningTreeViewNode { Header = "Updated", Openings = Nodes(updated) },
                new ReportOpeningTreeViewNode { Header = "Not Located", Openings = Nodes(notLocated) }
            };
            // The metric value is a JSON object with the option, the detail level and the two
            // counts.
            _braledorService.LogMetric(new BaseMetricLogItemViewModel
            {
                MetricDescription = "Advanced Retrieve Done",
                MetricValue = JsonConvert.SerializeObject(new { Config.RetrievalOption, Config.DataOptionsSelection.DetailLevel, Updated = updated.Count, NotLocated = notLocated.Count }),
                ProjectId = Config.ProjectId
            });
            return Report;
        }

        /// <summary>
        /// HWSet and PreviousValue come from the opening's first recorded change, whichever
        /// parameter that was, and become empty strings when nothing changed.
        /// </summary>
        private static ObservableCollection<TreeViewNode> Nodes(IEnumerable<AdvRetrieveOpeningData> openings) =>
            new ObservableCollection<TreeViewNode>(openings.Select(o => new ReportOpeningViewModel
            {
                ElementId = o.ElementId ?? string.Empty,
                MarkNumber = o.DoorNumber ?? string.Empty,
                HWSet = o.Changes.FirstOrDefault()?.NewValue ?? string.Empty,
                PreviousValue = o.Changes.FirstOrDefault()?.OldValue ?? string.Empty
            }));

        /// <summary>The value a door gets for a parameter group, or null when the workbook has none.</summary>
        private string Value(AdvRetrieveParameter.EnumCode code, BraledorScheduleModel.ZenvatroDoor door, HWSetsScheduleModel.HWSet hwSet, List<KeyValuePair<string, bool>> options)
        {
            // Matches the option list by the field's display name.
            bool IsChecked(AdvRetrieveField.EnumCode field) => options.Any(o => o.Key == AdvRetrieveField.Get(field).Name && o.Value);
            switch (code)
            {
                case AdvRetrieveParameter.EnumCode.HWSetNumber:
                    // Taken from the door itself, so it is written even when no hardware set
                    // matches.
                    return door.HardwareSet;
                case AdvRetrieveParameter.EnumCode.HWSetOriginalId:
                    return hwSet?.OriginalId;
                case AdvRetrieveParameter.EnumCode.Products:
                    // Each parsed product is formatted according to the checked options, one
                    // product per line.
                    return hwSet == null ? null : string.Join(Environment.NewLine, _braledorService.ParseHardwareProducts(hwSet.Products).Select(p => p.AsString(options)));
                case AdvRetrieveParameter.EnumCode.Notes:
                    if (hwSet == null) return null;
                    // Holds only the checked parts. If neither part is checked, the result is an
                    // empty string rather than null, so the parameter is still written.
                    var notes = new List<string>();
                    if (IsChecked(AdvRetrieveField.EnumCode.HardwareSetNotes)) notes.Add($"Remarks: {hwSet.Remarks}");
                    if (IsChecked(AdvRetrieveField.EnumCode.OperationalDescription)) notes.Add($"Operational Description: {hwSet.OperationalDescription}");
                    return string.Join(Environment.NewLine, notes);
                case AdvRetrieveParameter.EnumCode.Elec:
                    // Blank or whitespace text becomes null, so an existing value is not
                    // overwritten with blanks.
                    return string.IsNullOrWhiteSpace(hwSet?.Electrified) ? null : hwSet.Electrified;
                default:
                    return null;
            }
        }

        /// <summary>
        /// New option: a new door schedule (named, phased and filtered as chosen) with the mark and the parameters.
        /// Existing option: the parameters added to the chosen schedules. Model option: no schedule.
        /// </summary>
        private List<ViewSchedule> AddToSchedules(List<SharedParameterElement> parameters)
        {
            var schedules = new List<ViewSchedule>();
            // The Model option writes to doors only and opens no schedule transaction.
            if (Config.RetrievalOption == AdvRetrieveRetrievalOption.Model)
                return schedules;
            using (var t = new Transaction(_document, "Advanced Retrieve schedules"))
            {
                t.Start();
                if (Config.RetrievalOption == AdvRetrieveRetrievalOption.New)
                {
                    // The new schedule starts with the Mark column; the chosen parameters are
                    // appended in the loop below.
                    var schedule = ViewSchedule.CreateSchedule(_document, new ElementId(BuiltInCategory.OST_Doors));
                    schedule.Name = Config.NewScheduleName;
                    schedule.Definition.AddField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.ALL_MODEL_MARK));
                    // The phase and phase filter are found by name; when no match exists, the
                    // schedule keeps its defaults.
                    var phase = _document.Phases.Cast<Phase>().FirstOrDefault(p => p.Name == Config.Phase);
                    if (phase != null)
                        schedule.get_Parameter(BuiltInParameter.VIEW_PHASE)?.Set(phase.Id);
                    var phaseFilter = new FilteredElementCollector(_document).OfClass(typeof(PhaseFilter)).FirstOrDefault(f => f.Name == Config.PhaseFilter);
                    if (phaseFilter != null)
                        schedule.get_Parameter(BuiltInParameter.VIEW_PHASE_FILTER)?.Set(phaseFilter.Id);
                    schedules.Add(schedule);
                }
                else
                {
                    // For the Existing option, the schedules come from those checked in the
                    // schedules step.
                    schedules.AddRange(Config.Schedules);
                }
                foreach (var schedule in schedules)
                {
                    // Parameter ids already shown as fields are collected so a parameter is never
                    // added as a second column.
                    var shown = schedule.Definition.GetFieldOrder().Select(id => schedule.Definition.GetField(id).ParameterId).ToList();
                    foreach (var parameter in parameters.Where(p => !shown.Contains(p.Id)))
                        schedule.Definition.AddField(ScheduleFieldType.Instance, parameter.Id);
                }
                t.Commit();
            }
            // Config.Schedules is replaced with the schedules actually used, so a newly created
            // schedule shows up wherever the config is read later.
            Config.Schedules = new ObservableCollection<ViewSchedule>(schedules);
            return schedules;
        }

        private List<KeyValuePair<string, List<List<string>>>> ReadWorkbook()
        {
            // The newest retrieval file by creation date is used, with a missing date treated as
            // the earliest. When there are no files, a null id is passed on.
            var file = _braledorService.GetRevitRetrievalFiles(Config.ProjectId)
                .OrderByDescending(f => f.CreatedOn.GetValueOrDefault())
                .FirstOrDefault();
            return new ExcelServiceReader(_configurationManager).ExcelToCSV(_braledorService, Config.ProjectId, file?.Id);
        }

        /// <summary>
        /// Writes the report workbook into <paramref name="directory"/> and returns its path.
        /// </summary>
        public string SaveReport(string directory)
        {
            // The file name carries the current time down to the second.
            var path = Path.Combine(directory, $"Advanced_Retrieve_Report_{DateTime.Now:MM-dd-yyyy_HH-mm-ss}.xlsx");
            new AdvRetrieveReportToExcel(Report).CreatePackage(path);
            return path;
        }

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
