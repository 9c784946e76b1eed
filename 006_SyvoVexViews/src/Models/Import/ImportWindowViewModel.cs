/*
 * Navigation keeps an index into a fixed list of five steps; MoveTo passes over Retrieve steps
 * that report SkipStep and refreshes the page it lands on. Leaving the project step saves its
 * selection. Leaving the parameter step stores the chosen parameter and may stop on a warning.
 * RetrieveCommand reads the workbook, writes hardware set values into the model's doors in one
 * transaction, and fills the report step; ViewReportCommand then writes that report to a workbook.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ZenvatroPlugin.Application.API.Abstract.Services;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Cache;
using SyvoVex.Services.Common;
using SyvoVex.Views.Common;
using SyvoVex.Views.Import;
using SyvoVex.Views.Import.Children.SelectParameterWarnings;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Export;

namespace SyvoVex.Views.Models.Import
{
    /// <summary>
    /// What is wrong with the parameter chosen to receive the hardware set numbers.
    /// </summary>
    public enum ParameterWarning
    {
        None,
        Missing,
        Hidden,
        NotShared
    }

    /// <summary>
    /// Host of <see cref="ImportWindowView"/>: walks the Retrieve steps (project, schedules, parameter, review,
    /// report) and runs the retrieval: the retrieval workbook's hardware set numbers are written into the
    /// chosen parameter of the model's doors in one transaction.
    /// </summary>
    public class ImportWindowViewModel : INotifyPropertyChanged
    {
        private readonly Document _document;
        private readonly IBraledorService _braledorService;
        private readonly IConfigurationManager _configurationManager;
        private readonly List<IStepViewModel> _steps;
        private int _stepIndex;

        public ImportWindowViewModel(UIApplication uiApp, RetrieveConfig config, IBraledorService braledorService,
            IBraledorProjectsCache braledorProjectsCache, IConfigurationManager configurationManager, SyvoVex.Models.IViewService viewService, Window window)
        {
            _document = uiApp.ActiveUIDocument.Document;
            _braledorService = braledorService;
            _configurationManager = configurationManager;
            Config = config;
            // The callback lets the project page tell this window to refresh Next when its choice
            // changes.
            ProjectStep = new SelectProjectViewModel(config, _document, braledorService, window, braledorProjectsCache, () => OnPropertyChanged(nameof(CanNext)));
            ParameterStep = new EditParameterViewModel(uiApp, config, viewService);
            ReportStep = new ReportViewModel(config);
            // The indices used below depend on this order: 0 is project, 1 is schedules, and the
            // last is the report, which MoveTo never skips.
            _steps = new List<IStepViewModel>
            {
                ProjectStep,
                new SelectSchedulesViewModel(config, _document),
                ParameterStep,
                new RetrieveReviewViewModel(config, _document),
                ReportStep
            };
            // Offline there is no project to choose, so the wizard opens on the schedules step.
            if (!config.OnlineProcess)
                _stepIndex = 1;
        }

        public RetrieveConfig Config { get; }
        internal SelectProjectViewModel ProjectStep { get; }
        public EditParameterViewModel ParameterStep { get; }
        public ReportViewModel ReportStep { get; }
        public RetrieveReport Report { get; private set; }

        public IStepViewModel CurrentStep => _steps[_stepIndex];
        public bool CanNext => CurrentStep.CanNext;
        /// <summary>
        /// Back is blocked on the first reachable step: index 0 online and index 1 offline.
        /// </summary>
        public bool CanPrevious => CurrentStep.CanPrevious && _stepIndex > (Config.OnlineProcess ? 0 : 1);

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand NextCommand => new Command(o =>
        {
            // The project choice is saved each time the project step is left forward.
            if (CurrentStep == ProjectStep)
                ProjectStep.SaveSelectionCommand.Execute(o);
            // When AcceptParameter returns false, the wizard stays on the parameter step.
            if (CurrentStep == ParameterStep && !AcceptParameter(o as Window))
                return;
            MoveTo(_stepIndex + 1, +1);
        }, o => CanNext);

        public ICommand PreviousCommand => new Command(o => MoveTo(_stepIndex - 1, -1), o => CanPrevious);

        public ICommand SkipCommand => new Command(o =>
        {
            // The skip is recorded as a metric with the step's type name before moving.
            _braledorService.LogStepSkippedMetric("Retrieve", CurrentStep.GetType().Name, Config.ProjectId);
            MoveTo(_stepIndex + 1, +1);
        });

        public ICommand CancelCommand => new Command(o =>
        {
            // The window closes only after the user confirms; the cancellation metric names the
            // step that was open.
            if (WindowConfirmDialogHelper.IsUserApproveCancelation(new ViewService(), "Cancel Retrieve Process",
                    "Would you like to cancel the retrieval process and close the session?"))
            {
                _braledorService.LogWizardCancelledMetric("Retrieve", CurrentStep.GetType().Name, Config.ProjectId);
                (o as Window)?.Close();
            }
        });

        public ICommand RetrieveCommand => new Command(o =>
        {
            Retrieve();
            // The retrieved schedules' unique ids are kept on Config before the selection is
            // saved, so they are part of what is saved.
            Config.ScheduleIds = Config.Schedules.Select(s => s.UniqueId).ToArray();
            if (Config.IsSaveUserPreferences)
                ProjectStep.SaveSelectionCommand.Execute(o);
            MoveTo(_stepIndex + 1, +1);
        });

        public ICommand ViewReportCommand => new Command(o =>
        {
            _braledorService.LogReportClickMetric("Retrieve", Config.ProjectId);
            // The report is written each time the button is pressed, under a new time-stamped
            // name, and opened only when the system has a program for the file.
            var path = SaveReport(Constants.OutputDirectory);
            if (SystemService.HasAssociatedProgram(path))
                ProcessHelper.StartProcess(path);
        });

        public ICommand CloseCommand => new Command(o => (o as Window)?.Close());

        /// <summary>
        /// Goes to the step at <paramref name="index"/>, passing over steps that ask to be skipped.
        /// </summary>
        private void MoveTo(int index, int direction)
        {
            // The first and last steps are never skipped. For example, moving forward to index 2
            // when the parameter step reports SkipStep lands on index 3.
            while (index > 0 && index < _steps.Count - 1 && (_steps[index] as IRetrieveStepViewModel)?.SkipStep == true)
                index += direction;
            // The index is kept within the list, so it stays valid whatever index and direction
            // are passed.
            _stepIndex = Math.Max(0, Math.Min(index, _steps.Count - 1));
            if (CurrentStep == ParameterStep)
            {
                // The parameter page reloads its saved fields and nodes each time it is entered.
                ParameterStep.GetSelectedFieldsFromPersistance();
                ParameterStep.RefreshNodes();
            }
            (CurrentStep as RetrieveReviewViewModel)?.Refresh();
            OnPropertyChanged(nameof(CurrentStep));
            OnPropertyChanged(nameof(CanNext));
            OnPropertyChanged(nameof(CanPrevious));
        }

        /// <summary>
        /// Takes the checked field of the parameter step as the parameter to fill, keeps the choice in the model
        /// and warns about it. Returns false when the step must not be left.
        /// </summary>
        private bool AcceptParameter(Window window)
        {
            ParameterStep.TurnOffHighligtning();
            // Only the first checked field becomes the parameter to fill, but the ids of all
            // checked fields are saved to the document.
            var checkedFields = ParameterStep.Schedules.SelectMany(s => s.FieldFormatting).SelectMany(f => f.Fields).Where(f => f.IsChecked).ToList();
            Config.HardwareSetParameterElement = checkedFields.FirstOrDefault()?.RvtParameterElement;
            Config.HardwareSetParameterId = Config.HardwareSetParameterElement?.Id.ToString();
            ImportPersistanceSchema.Save(_document, checkedFields.Where(f => f.RvtParameterId != null).Select(f => f.RvtParameterId.GetIntValue()).Distinct().ToList(), Config.FailuresPreprocessor);

            var warning = CheckSelectedParameter();
            if (warning == ParameterWarning.None)
                return true;
            ShowParameterWarning(warning, window);
            // A hidden-field warning still lets the step be left once shown; the other warnings
            // keep the user on the step.
            return warning == ParameterWarning.Hidden;
        }

        /// <summary>
        /// Missing: no parameter chosen, or the doors do not have it. Not shared: the parameter is a project
        /// parameter, so linked models cannot share it. Hidden: it is a hidden field of a chosen schedule.
        /// </summary>
        public ParameterWarning CheckSelectedParameter()
        {
            var parameter = Config.HardwareSetParameterElement;
            if (parameter == null)
                return ParameterWarning.Missing;
            // The checks run in this order, so the first problem found is reported: missing, then
            // not shared, then hidden.
            var definition = parameter.GetDefinition();
            var doors = GetDoors();
            // Counts as missing only when the model has doors and none of them has the parameter;
            // a model with no doors passes this check.
            if (doors.Any() && doors.All(d => d.get_Parameter(definition) == null))
                return ParameterWarning.Missing;
            if (!(parameter is SharedParameterElement))
                return ParameterWarning.NotShared;
            // Hidden means some chosen schedule shows the parameter as a field marked hidden.
            bool hidden = Config.Schedules.Any(s => s.Definition.GetFieldOrder().Select(id => s.Definition.GetField(id))
                .Any(f => f.ParameterId == parameter.Id && f.IsHidden));
            return hidden ? ParameterWarning.Hidden : ParameterWarning.None;
        }

        private void ShowParameterWarning(ParameterWarning warning, Window window)
        {
            var name = Config.HardwareSetParameterElement?.Name ?? string.Empty;
            var model = new ZenvatroMessageWindowViewModel { RightButtonText = "BACK" };
            // The right button only closes the message, labelled BACK; for a hidden parameter it
            // is relabelled CLOSE.
            model.RightButtonCommand = model.CloseCommand;
            switch (warning)
            {
                case ParameterWarning.Missing:
                    model.Header = "Parameter Missing";
                    model.Content = new MissingParameterMessageControl { ParameterName = name, ModelName = _document.Title };
                    break;
                case ParameterWarning.NotShared:
                    model.Header = "Parameter Not Shared";
                    model.Content = new NotSharedParameterMessageControl { ParameterName = name, ModelName = _document.Title };
                    break;
                case ParameterWarning.Hidden:
                    model.Header = "Hidden Parameter";
                    model.RightButtonText = "CLOSE";
                    model.Content = new HiddenParameterMessageControl { ParameterName = name };
                    break;
            }
            LoggerService.LogInfo("RETRIEVE: Showing message \"" + model.Header + "\"");
            ZenvatroMessageWindow.ShowDialog(model, window);
        }

        private List<FamilyInstance> GetDoors() => new FilteredElementCollector(_document)
            .OfClass(typeof(FamilyInstance))
            .OfCategory(BuiltInCategory.OST_Doors)
            .Cast<FamilyInstance>()
            .ToList();

        /// <summary>
        /// Reads the retrieval workbook: the project's newest retrieval file through its SAS URL, or the local file.
        /// </summary>
        private List<KeyValuePair<string, List<List<string>>>> ReadWorkbook(out string fileName)
        {
            if (!Config.OnlineProcess)
            {
                // Offline, the workbook is read from the local file named in the configuration.
                fileName = Path.GetFileName(Config.DropboxFile);
                return ExcelService.ExcelToCSV(File.ReadAllBytes(Config.DropboxFile));
            }
            // Takes the newest retrieval file by creation date, with a missing date sorted as the
            // earliest. With no files, the file name and id passed on are null.
            var file = _braledorService.GetRevitRetrievalFiles(Config.ProjectId)
                .OrderByDescending(f => f.CreatedOn.GetValueOrDefault())
                .FirstOrDefault();
            fileName = file?.Name;
            return new ExcelServiceReader(_configurationManager).ExcelToCSV(_braledorService, Config.ProjectId, file?.Id);
        }

        /// <summary>
        /// Writes each door's hardware set number into the chosen parameter of the door with the same unique id,
        /// and reports the doors updated and the doors not located in the model.
        /// </summary>
        public RetrieveReport Retrieve()
        {
            var workbook = ReadWorkbook(out var fileName);
            // Workbook sheets that fail IsDataValid are dropped before their doors are read.
            var zenvatroDoors = workbook.Select(s => new BraledorScheduleModel(s.Key, s.Value))
                .Where(m => m.IsDataValid())
                .SelectMany(m => m.Doors)
                .ToList();
            // Doors are matched by UniqueId, which is unique per element in a document, so the
            // dictionary gets one entry per door.
            var doors = GetDoors().ToDictionary(d => d.UniqueId);
            var definition = Config.HardwareSetParameterElement.GetDefinition();
            var updated = new List<OpeningExportData>();
            var notLocated = new List<OpeningExportData>();

            using (var t = new Transaction(_document, "Retrieve Braledor data"))
            {
                t.Start();
                foreach (var zenvatroDoor in zenvatroDoors)
                {
                    var opening = new OpeningExportData
                    {
                        DoorNumber = zenvatroDoor.MarkNumber,
                        HWSetValue = zenvatroDoor.HardwareSet,
                        ModelName = _document.Title
                    };
                    // A workbook row with no unique id, or whose door is not in this model or
                    // lacks the parameter, counts as not located.
                    var parameter = zenvatroDoor.UniqueId != null && doors.TryGetValue(zenvatroDoor.UniqueId, out var door)
                        ? door.get_Parameter(definition)
                        : null;
                    // A read-only parameter cannot take the value, so it is reported as not
                    // located too.
                    if (parameter == null || parameter.IsReadOnly)
                    {
                        notLocated.Add(opening);
                        continue;
                    }
                    opening.ElementId = parameter.Element.Id.ToString();
                    // The old value is kept for the report, with an empty string when the
                    // parameter holds no text.
                    opening.PreviousValue = parameter.AsString() ?? string.Empty;
                    // Set returns false when the value is refused; that door is listed as not
                    // located, not as updated.
                    if (parameter.Set(zenvatroDoor.HardwareSet))
                        updated.Add(opening);
                    else
                        notLocated.Add(opening);
                }
                // All door writes are committed together in this one transaction.
                t.Commit();
            }

            // Linked model lists are left empty, since only doors of this document are written.
            Report = new RetrieveReport
            {
                TransactionDate = DateTime.Now.ToString(),
                OvtProjectName = Config.Project?.Name,
                SubmittedBy = Environment.UserName,
                ModelName = _document.Title,
                UpdatedNumber = updated.Count.ToString(),
                NotLocatedNumber = notLocated.Count.ToString(),
                ParameterSelected = Config.HardwareSetParameterElement.Name,
                SchedulesSelected = Config.Schedules.Select(s => s.Name).ToList(),
                UpdatedOpenings = updated,
                NotLocatedOpenings = notLocated,
                LinkedModelsUpdated = new List<KeyValuePair<string, List<OpeningExportData>>>(),
                LinkedModelsNotUpdated = new List<KeyValuePair<string, List<OpeningExportData>>>(),
                DataTransferFile = fileName
            };
            ReportStep.SetRetrieveReportData(Report);
            _braledorService.LogCommandDurationMetric("Retrieve", Config.ProjectId);
            return Report;
        }

        /// <summary>
        /// Writes the report workbook into <paramref name="directory"/> and returns its path.
        /// </summary>
        public string SaveReport(string directory)
        {
            var now = DateTime.Now;
            // The name holds the local time, for example Retrieve_Report_03-07-2024_14-05-09.xlsx,
            // so reports saved in different seconds do not overwrite each other.
            var path = Path.Combine(directory, $"Retrieve_Report_{now:MM-dd-yyyy_HH-mm-ss}.xlsx");
            new RetrieveReportToExcelGenerator(Report).CreatePackage(path);
            return path;
        }

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
