/*
 * Runs a step wizard over an ordered list of step view models: rules, an optional room exclusion
 * step, room and door selection, and the change summary. StepViewModel holds the current step, and
 * Next and Previous move by its index in that list. Each step's CanNext, CanPrevious, CanSave and
 * CanLoad flags gate the commands. Moving forward hands results on: the rules go to the selection
 * step and into the project, exclusions are applied, and room changes are gathered into the
 * RvtChanges shared with the summary. Completed saves and loads of a rules file also store the
 * rules in the project.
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
using Microsoft.Win32;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.GuideTour;
using SyvoVex.Views.Models.PlanTools;
using SyvoVex.Views.Models.PlanTools.Commands;
using SyvoVex.Views.Models.PlanTools.RDR;
using ZenvatroPlugin.Application.API.Abstract.Services;

namespace RDN
{
    /// <summary>
    /// The room-to-door renumbering wizard: the rules step, the optional rooms-to-exclude step, the
    /// room and door selection step (where the rules are previewed and applied to the doors) and the
    /// change report. The settings and the last rules are kept in the project.
    /// </summary>
    public class RDNViewModel : INotifyPropertyChanged, IDisposable
    {
        private readonly UIApplication _app;
        private readonly IBraledorService _braledorService;
        /// <summary>
        /// The steps in wizard order; Next and Previous move by index in this list, and
        /// ChangeExcludeStep inserts the exclusion step into it or removes it.
        /// </summary>
        private readonly List<IRDNStepViewModel> _steps = new List<IRDNStepViewModel>();
        private IRDNStepViewModel _stepViewModel;
        private GuideTourViewModel _guideTourViewModel;

        public event PropertyChangedEventHandler PropertyChanged;

        public RDNViewModel(UIApplication app, Window window, IConfigurationManager configurationManager, bool isSignedIn, IBraledorService braledorService)
        {
            _app = app;
            _braledorService = braledorService;
            IsSignedIn = isSignedIn;

            var document = app.ActiveUIDocument.Document;
            Settings = RDRSettingsPersistanceSchema.Load(document);
            RvtChanges = new RvtChanges
            {
                RoomNumberChanges = new List<RvtChangeViewModel>(),
                RoomNameChanges = new List<RvtChangeViewModel>(),
                MarkNumberChanges = new List<RvtChangeViewModel>()
            };

            // RoomDoorSelection is built before the rules step because the rules step is given its
            // first included room with a non-null RvtRoom and at least one door, or null when no
            // room qualifies. The selection step also receives ChangeExcludeStep as a delegate.
            RoomDoorSelection = new RoomDoorSelectionViewModel(app, Settings) { RvtChanges = RvtChanges, ChangeExcludeStep = ChangeExcludeStep };
            RulesSelection = new RulesSelectionViewModel(app, RoomDoorSelection.IncludedRoomDoors.FirstOrDefault(room => room.RvtRoom != null && room.Doors.Any()))
            {
                RulesConfig = LoadProjectRules(document, out var ruleName),
                ShowSettingsCommand = RoomDoorSelection.ShowSettingsCommand
            };
            // LoadProjectRules leaves ruleName null when no valid rules are stored, and the rules
            // step then keeps its own name.
            RulesSelection.RuleName = ruleName ?? RulesSelection.RuleName;
            Summary = new SummaryChangeReportViewModel { RvtChanges = RvtChanges };
            SummaryReportCommand = new SummaryReportCommand { RvtDocument = document, ReportSummaryModel = Summary };

            _steps.Add(RulesSelection);
            _steps.Add(RoomDoorSelection);
            _steps.Add(Summary);
            // Runs only after the three steps are in the list, since it inserts before
            // RoomDoorSelection's index; with the setting on, the order becomes rules, exclude,
            // selection, summary.
            ChangeExcludeStep(Settings.ShowRoomsToExcludeStep);
            StepViewModel = RulesSelection;
        }

        public bool IsSignedIn { get; }
        public RDRSettings Settings { get; }
        public RvtChanges RvtChanges { get; }
        public RulesSelectionViewModel RulesSelection { get; }
        public RoomDoorSelectionViewModel RoomDoorSelection { get; }
        public ExcludeRoomsViewModel ExcludeRooms { get; private set; }
        public SummaryChangeReportViewModel Summary { get; }
        public SummaryReportCommand SummaryReportCommand { get; }

        public IRDNStepViewModel StepViewModel
        {
            get => _stepViewModel;
            private set
            {
                _stepViewModel = value;
                OnPropertyChanged(nameof(StepViewModel));
            }
        }

        public GuideTourViewModel GuideTourViewModel
        {
            get => _guideTourViewModel;
            set
            {
                _guideTourViewModel = value;
                OnPropertyChanged(nameof(GuideTourViewModel));
            }
        }

        /// <summary>
        /// Set by the command: asks before closing the window.
        /// </summary>
        public ICommand CloseButtonCommand { get; set; }

        /// <summary>
        /// MoveNext takes the step at the next index, so the last step must report CanNext as
        /// false.
        /// </summary>
        public ICommand NextCommand => new Command(o => MoveNext(), o => StepViewModel.CanNext);

        /// <summary>
        /// Going back runs none of MoveNext's hand-offs, and the index check keeps the first step
        /// from moving back even if that step allows it.
        /// </summary>
        public ICommand PreviousCommand => new Command(o => StepViewModel = _steps[_steps.IndexOf(StepViewModel) - 1],
            o => StepViewModel.CanPrevious && _steps.IndexOf(StepViewModel) > 0);

        /// <summary>
        /// Applies the rules to every door of the included rooms at once.
        /// </summary>
        public ICommand AutoApplyCommand => new Command(o =>
        {
            RoomDoorSelection.DoorDataViewModel.AutoApplyAll();
            // With no _braledorService the rules are still applied and only the metric is skipped.
            _braledorService?.LogFeatureUsedMetric("RDR Auto Apply");
        });

        public ICommand SaveCommand => new Command(o =>
        {
            var dialog = new SaveFileDialog { DefaultExt = ".config", Filter = "Rules files|*.config|All files|*.*", FileName = "RDR.config" };
            if (dialog.ShowDialog() == true)
            {
                PlanToolService.SaveRules(RulesSelection.RulesConfig, dialog.FileName);
                // Only the file name is stored with the project rules; a chosen Office.config is
                // kept as Office.config and later read back as the rule name Office.
                SaveProjectRules(Path.GetFileName(dialog.FileName));
            }
        }, o => StepViewModel.CanSave);

        public ICommand LoadCommand => new Command(o =>
        {
            var dialog = new OpenFileDialog { Filter = "Rules files|*.config|All files|*.*" };
            if (dialog.ShowDialog() == true)
            {
                var rules = PlanToolService.LoadRules(dialog.FileName, _app.ActiveUIDocument.Document);
                rules.ProcessAbsentParameters();
                RulesSelection.RulesConfig = rules;
                // The rule name drops the extension while the project record keeps it;
                // LoadProjectRules strips the extension again when reading.
                RulesSelection.RuleName = Path.GetFileNameWithoutExtension(dialog.FileName);
                SaveProjectRules(Path.GetFileName(dialog.FileName));
            }
        }, o => StepViewModel.CanLoad);

        /// <summary>
        /// Moves to the next step; leaving the rules step hands the rules to the selection step and
        /// keeps them in the project.
        /// </summary>
        public void MoveNext()
        {
            if (StepViewModel == RulesSelection)
            {
                RoomDoorSelection.RulesConfig = RulesSelection.RulesConfig;
                // Each forward move from the rules step stores the rules under the current rule
                // name, so the next wizard on this document starts from them.
                SaveProjectRules(RulesSelection.RuleName);
            }
            else if (StepViewModel == ExcludeRooms)
            {
                ExcludeRooms.Apply();
            }
            else if (StepViewModel == RoomDoorSelection)
            {
                // Room changes are collected only when leaving the selection step, so the summary
                // shows the state at that moment.
                RvtChanges.UpdateRoomChanges(RoomDoorSelection.RoomDoors);
            }

            Summary.RulesConfig = RulesSelection.RulesConfig;
            // Moves by position, so once the exclusion step is inserted, the rules step leads to
            // it rather than to the selection step.
            StepViewModel = _steps[_steps.IndexOf(StepViewModel) + 1];
        }

        /// <summary>
        /// The null checks on ExcludeRooms make repeated calls with the same value do nothing.
        /// </summary>
        private void ChangeExcludeStep(bool visibility)
        {
            if (visibility && ExcludeRooms == null)
            {
                ExcludeRooms = new ExcludeRoomsViewModel(RoomDoorSelection);
                _steps.Insert(_steps.IndexOf(RoomDoorSelection), ExcludeRooms);
            }
            else if (!visibility && ExcludeRooms != null)
            {
                // If the exclusion step is showing, the wizard first moves to the selection step
                // so that StepViewModel never refers to a step no longer in the list.
                if (StepViewModel == ExcludeRooms)
                    StepViewModel = RoomDoorSelection;
                _steps.Remove(ExcludeRooms);
                ExcludeRooms = null;
                RoomDoorSelection.IncludeAllRooms();
            }
        }

        /// <summary>
        /// The rules last used in the project with the name they were stored under, else the user's default rules (no name).
        /// </summary>
        private static RulesConfigModel LoadProjectRules(Document document, out string ruleName)
        {
            var persisted = RenumberingToolPersistanceSchema.Load(document);
            ruleName = null;
            // An empty or invalid stored rule set falls back to the defaults with ruleName left
            // null; empty lines are dropped when the stored text is split.
            if (!string.IsNullOrEmpty(persisted.RenumberingToolRulesConfig))
            {
                var rules = PlanToolService.LoadRules(persisted.RenumberingToolRulesConfig.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries), document);
                if (rules.IsValid())
                {
                    ruleName = Path.GetFileNameWithoutExtension(persisted.RenumberingToolConfigFileName);
                    return rules;
                }
            }

            return PlanToolService.GetDefaultRules(document);
        }

        private void SaveProjectRules(string name)
        {
            // Joins the rule lines with Environment.NewLine, the separator LoadProjectRules splits
            // on.
            RenumberingToolPersistanceSchema.Save(_app.ActiveUIDocument.Document, name,
                string.Join(Environment.NewLine, PlanToolService.ToRuleLines(RulesSelection.RulesConfig)));
        }

        public void Dispose()
        {
            LoggerService.LogInfo("RDR: closed.");
            // Clears the element selection of the active document; when there is no active
            // document, nothing is cleared.
            _app.ActiveUIDocument?.Selection.SetElementIds(new List<ElementId>());
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
