/*
 * Presents the fields of each schedule in Config as a tree of visible and hidden groups and keeps
 * one checked field per schedule in step with the Revit model. RefreshNodes rebuilds the tree from
 * the schedule definitions and pre-checks fields whose parameter ids were loaded by
 * GetSelectedFieldsFromPersistance. FieldParameterViewModelChanged reacts to checks by switching
 * the active schedule view, warning on duplicate names and recording the selection. The selected
 * column is coloured through style transactions held in a TransactionGroup that
 * TurnOffHighligtning rolls back. Hide, rename, remove and reorder therefore turn highlighting off
 * before committing their own transactions and redraw it afterwards, and Dispose rolls back any
 * group still open.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using ZenvatroPlugin.Application.API.Abstract.Exceptions;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Classes;
using SyvoVex.Services.Common;
using SyvoVex.Views.Import;
using SyvoVex.Views.Import.Children;
using SyvoVex.Views.Import.Children.SelectParameterWarnings;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Import;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SyvoVex.Views.Models.Import
{
 

    /// <summary>
    /// Keeps one selection, _selectedParameterNode.RelatedField together with
    /// _currentRvtParameterElement, in step with the tree's check boxes, and mirrors that selection
    /// into the active schedule view as a coloured column.
    /// </summary>
    public class EditParameterViewModel : IRetrieveStepViewModel
    {
        #region Fields

        private readonly Document _document;
        private readonly UIApplication _uiApp;
        /// <summary>
        /// Open while a highlight is shown. Every highlight transaction commits inside it, so
        /// rolling it back in TurnOffHighligtning or Dispose undoes them all. It is null whenever
        /// no highlight is active.
        /// </summary>
        private TransactionGroup _transactionGroup;
        /// <summary>
        /// Holds the one field treated as selected. It is replaced on every RefreshNodes that finds
        /// schedules, so a reference to an older instance goes stale.
        /// </summary>
        private RetrievalParameterFieldFormattingNode _selectedParameterNode;
        private System.Collections.ObjectModel.ObservableCollection<ScheduleParametersNode> _schedules = new System.Collections.ObjectModel.ObservableCollection<ScheduleParametersNode>();
        private bool _disposed;
        /// <summary>
        /// Cleared while HandleParameterViewModelChanged runs, so that the IsChecked changes it
        /// makes itself are not handled again by FieldParameterViewModelChanged.
        /// </summary>
        private bool _modelChangedEventEnabled = true;
        /// <summary>
        /// Integer parameter ids that pre-check fields in RefreshNodes. They are loaded by
        /// GetSelectedFieldsFromPersistance, which has to run before the first RefreshNodes, and
        /// are rebuilt by UpdateSelectedFieldIds.
        /// </summary>
        private List<int> _selectedFieldIds;
        /// <summary>
        /// The style of each field as it was first seen, before any highlight. Only its background
        /// colour is written back when a highlight is removed, and entries are never removed.
        /// </summary>
        private readonly Dictionary<ScheduleFieldId, TableCellStyle> _fieldDefaultCellStyle = new Dictionary<ScheduleFieldId, TableCellStyle>();
        private string _filterExpression = string.Empty;
        #endregion

        public RetrieveConfig Config { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public Visibility NextVisibility => Visibility.Visible;
        public Visibility PreviousVisibility => Visibility.Visible;
        public Visibility CancelVisibility => Visibility.Visible;
        public Visibility SkipVisibility => Visibility.Collapsed;
        public Visibility ReportVisibility => Visibility.Collapsed;
        public Visibility CloseVisibility => Visibility.Collapsed;
        public Visibility RetrieveVisibility => Visibility.Collapsed;
        public Visibility UserPreferencesCheckBoxVisibility => Visibility.Collapsed;
        public bool CanNext => true;
        public bool CanPrevious => true;
        /// <summary>
        /// True when there is nothing to pick from: no config, no schedule list, or an empty one.
        /// </summary>
        public bool SkipStep
        {
            get
            {
                return Config == null || Config.Schedules == null || !Config.Schedules.Any();
            }
        }

        /// <summary>
        /// Backing field that HighlightCurrentParameter reads directly. The public getter may
        /// return null even while this holds an element.
        /// </summary>
        private ParameterElement _currentRvtParameterElement;

        /// <summary>
        /// The document is taken once from the active UI document here. View switching and
        /// highlighting always ask _uiApp for the current active document and view.
        /// </summary>
        public EditParameterViewModel(UIApplication uiapp, RetrieveConfig config, SyvoVex.Models.IViewService viewService)
        {
            Config = config;
            ViewService = viewService;
            _uiApp = uiapp;
            _document = _uiApp.ActiveUIDocument.Document;
        }

        //Commands
        public ICommand HideParameterCommand => new Command(obj =>
        {
            // Highlighting is turned off first, so the hide transactions commit outside the
            // transaction group that TurnOffHighligtning rolls back. Each access of this property
            // builds a new Command instance.
            TurnOffHighligtning();
            foreach(var node in Schedules)
            {
                // Only the first checked field of each schedule is taken, since the selection
                // handler keeps at most one checked per schedule. Each field is hidden in its own
                // transaction, and fields that are already hidden are skipped.
                var field = node.FieldFormatting.SelectMany(n => n.Fields).FirstOrDefault(fNode => fNode.IsChecked);
                if (field != null)
                {
                    if (!field.RvtField.IsHidden)
                    {
                        using (var t = new Transaction(_document, "Hide field in schedule."))
                        {
                            t.Start();
                            field.RvtField.IsHidden = true;
                            t.Commit();
                        }
                    }
                }
            }
            // Rebuilding moves the newly hidden field into the Hidden group and redraws the
            // highlight.
            RefreshNodes();
        }, (arg) =>
        {
            var canHide = false;
            try
            {
                // Enabled only when the document is still valid and some checked field is still
                // visible. Any exception while evaluating is logged and leaves the command
                // disabled.
                canHide = _document.IsValidObject && Schedules.SelectMany(s => s.FieldFormatting.SelectMany(n => n.Fields)).Any(p => p.IsChecked && !p.RvtField.IsHidden);
            }
            catch (Exception ex)
            {
                LoggerService.LogInfo("HideParameterCommand failed");
                LoggerService.LogException(ex);
            }

            return canHide;
        });

        public ICommand EditHeaderCommand => new Command(
            parentWindow =>
            {
                // The command parameter is the owning window. Any other parameter gives null, so
                // the dialog opens unowned and the main window is not dimmed.
                var mainWindow = parentWindow as Window;
                // ShowEditHeaderDialog removed the highlight. When the dialog closes without
                // Continue, nothing has rebuilt the tree, so the highlight is restored here.
                if(!ShowEditHeaderDialog(mainWindow))
                {
                    HighlightCurrentParameter();
                }
            },
            (arg) =>
            {
                var canEditHeader = false;
                try
                {
                    // Any checked field enables renaming, whether it is hidden or not.
                    canEditHeader = _document.IsValidObject && Schedules.SelectMany(s => s.FieldFormatting.SelectMany(n => n.Fields)).Any(p => p.IsChecked);
                }
                catch (Exception ex)
                {
                    LoggerService.LogInfo("EditHeaderCommand failed");
                    LoggerService.LogException(ex);
                }
                return canEditHeader;
            }
        );

        private bool ShowEditHeaderDialog(Window mainWindow)
        {
            // Set only by the Continue command, through the callback, so it tells whether
            // RefreshNodes has already run.
            bool nodesRefreshed = false;

            var editHeaderWindow = new EditHeaderWindow();
            ConfigureEditHeaderWindow(editHeaderWindow, mainWindow);
            // Turned off before the modal dialog, so the heading transactions that Continue
            // commits are not inside the highlight transaction group.
            TurnOffHighligtning();

            var viewModel = CreateEditHeaderViewModel();
            viewModel.ContinueCommand = CreateContinueCommand(viewModel, () => nodesRefreshed = true);
            editHeaderWindow.DataContext = viewModel;
            // Blocks until the dialog closes, whether through Continue or some other way.
            editHeaderWindow.ShowDialog();

            RestoreMainWindowOpacity(mainWindow);
            return nodesRefreshed;
        }

        private void ConfigureEditHeaderWindow(EditHeaderWindow window, Window mainWindow)
        {
            // Dims the first child of the main window's content, which is cast to Grid, to 0.48
            // opacity while the dialog is open. RestoreMainWindowOpacity sets it back to 1.
            if (mainWindow != null)
            {
                // A dialog set to centre on the screen is centred over the main window instead.
                // Any other startup location is kept.
                if (window.WindowStartupLocation == WindowStartupLocation.CenterScreen)
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                ((System.Windows.Controls.Grid)mainWindow.Content).Children[0].Opacity = 0.48;
                window.Owner = mainWindow;
            }
        }

        private EditHeaderWindowViewModel CreateEditHeaderViewModel()
        {
            // Seeds the dialog with the selected field's current name and its parameter id as an
            // integer, or null when the field has no parameter id. This requires RelatedField to
            // be set.
            return new EditHeaderWindowViewModel(_selectedParameterNode.RelatedField.RvtParameterId?.GetIntValue(), _selectedParameterNode.RelatedField.FieldName);
        }

        private ICommand CreateContinueCommand(EditHeaderWindowViewModel viewModel, Action setNodesRefreshed)
        {
            return new Command(parameter =>
            {
                // Writes the label and refreshes the tree, and only then sets the flag, so
                // ShowEditHeaderDialog knows not to redraw the highlight.
                UpdateColumnHeadingsForCheckedFields(viewModel);
                RefreshNodes();
                setNodesRefreshed.Invoke();

                (parameter as Window)?.Close();
            });
        }

        private void UpdateColumnHeadingsForCheckedFields(EditHeaderWindowViewModel viewModel)
        {
            // The same label goes to the checked field of every schedule, not only to the selected
            // one.
            foreach (var scheduleViewModel in Schedules)
            {
                var fieldNode = scheduleViewModel.FieldFormatting.SelectMany(n => n.Fields).FirstOrDefault(fNode => fNode.IsChecked);
                if (fieldNode != null)
                {
                    UpdateFieldColumnHeading(fieldNode, viewModel);
                }
            }
        }

        private void UpdateFieldColumnHeading(FieldParameterViewModel fieldNode, EditHeaderWindowViewModel viewModel)
        {
            using (var t = new Transaction(_document, "Change column heading."))
            {
                t.Start();
                fieldNode.RvtField.ColumnHeading = viewModel.ScheduleHeadingLabel;
                // The displayed name follows the model only when the commit actually succeeds.
                // Otherwise the node keeps its old name.
                if (t.Commit() == TransactionStatus.Committed)
                {
                    fieldNode.FieldName = viewModel.ScheduleHeadingLabel;
                }
            }
        }

        private void RestoreMainWindowOpacity(Window mainWindow)
        {
            if (mainWindow != null)
            {
                ((System.Windows.Controls.Grid)mainWindow.Content).Children[0].Opacity = 1;
            }
        }

        public ICommand RemoveCommand => new Command(a =>
        {
            TurnOffHighligtning();
            // The transaction is named after the selected field's parameter, or gets an empty name
            // when that field has no ParameterElement.
            string name = _selectedParameterNode?.RelatedField?.RvtParameterElement != null ? _selectedParameterNode?.RelatedField?.RvtParameterElement.GetDefinition().Name : string.Empty;
            using (var t = new Transaction(_document, $"Remove {name} parameter."))
            {
                try
                {
                    t.Start();
                    // All removals for all schedules run in one transaction, so they commit or
                    // roll back together. Every checked field is removed, one per schedule.
                    foreach (var scheduleViewModel in _schedules)
                    {
                        var fields = scheduleViewModel
                            .FieldFormatting.SelectMany(formattingNode => formattingNode.Fields).Where(fnode => fnode.IsChecked).ToList();

                        foreach (var fieldParameter in fields)
                        {
                            scheduleViewModel.RvtSchedule.Definition.RemoveField(fieldParameter.RvtFieldFieldId);
                        }
                    }
                    t.Commit();
                    // After the commit an empty id list is saved, which clears the persisted
                    // selection.
                    ImportPersistanceSchema.Save(_document, new List<int>(), Config.FailuresPreprocessor);

                    // Cleared before the rebuild. RefreshNodes then sets RelatedField again from
                    // the rebuilt tree when there are schedules.
                    _selectedParameterNode.RelatedField = null;
                    RefreshNodes();
                }
                catch (Exception ex)
                {
                    // Any failure, during the removal or after it, is logged and shown to the
                    // user, and a rollback is attempted while the transaction is still open.
                    LoggerService.LogException(ex);
                    if (t.GetStatus() == TransactionStatus.Started)
                    {
                        t.RollBack();
                    }
                    var warningViewModel = new ZenvatroMessageWindowViewModel
                    {
                        Header = "Remove Parameter",
                        Message = "Removing the parameter did not complete.",
                        RightButtonText = "BACK",
                    };
                    warningViewModel.RightButtonCommand = warningViewModel.CloseCommand;
                    ShowWarning(warningViewModel);
                }
            }
        }, arg =>
        {
            var canCompleteRemove = false;
            try
            {
                // Same test as for renaming: the document is valid and some field is checked.
                canCompleteRemove = _document.IsValidObject && _schedules.SelectMany(s => s.FieldFormatting.SelectMany(n => n.Fields)).Any(p => p.IsChecked);
            }
            catch (Exception ex)
            {
                LoggerService.LogInfo("RemoveCommand failed");
                LoggerService.LogException(ex);
            }
            return canCompleteRemove;
        });
        #region Properties

        /// <summary>
        /// Get selected Id from Database
        /// </summary>
        public void GetSelectedFieldsFromPersistance()
        {
            // Replaces the list wholesale. Fields are matched on parameter id only, so the same
            // parameter is pre-checked in every schedule that has it.
            _selectedFieldIds = ImportPersistanceSchema.Load(_document);
        }

        #region Methods
        /// <summary>
        /// Throws away the whole tree and builds a new one from Config.Schedules, so every field
        /// view model, expansion state and selection mark is recreated. Callers that held field
        /// view models must not keep using them.
        /// </summary>
        public void RefreshNodes()
        {
            var schedules = new System.Collections.ObjectModel.ObservableCollection<ScheduleParametersNode>();
            // Filtering applies to the displayed name only and ignores case. A checked field that
            // is filtered out is absent from the tree, so it cannot become the selected field.
            var filter = new ZenvatroTextFilterNotCaseSensitive(_filterExpression);
            if (Config?.Schedules != null)
            {
                foreach (var doorSchedule in Config.Schedules)
                {
                    // Fields are read in the schedule's column order, so the tree order matches
                    // the columns and MoveItems can write it back.
                    var scheduleFields = doorSchedule.Definition.GetFieldOrder().Select(fieldId => doorSchedule.Definition.GetField(fieldId));
                    var hiddenFields = scheduleFields.Where(fieldVar => fieldVar.IsHidden);
                    var notHiddenFields = scheduleFields.Where(fieldVar => !fieldVar.IsHidden);
                    // These are lazy queries, evaluated once when the ObservableCollections below
                    // are built. Hidden and visible nodes are built the same way, and a node is
                    // checked when its parameter id is in _selectedFieldIds.
                    var hiddenParameters = hiddenFields.Select(
                                        field =>
                                        new FieldParameterViewModel(doorSchedule.Id.GetIntValue())
                                        {
                                            RvtParameterId = field.ParameterId,
                                            RvtParameterElement = ParameterService.GetParameterElement(_document, field.ParameterId),
                                            RvtField = field,
                                            FieldName = field.ColumnHeading,
                                            TypeName = field.FieldType.ToString(),
                                            IsChecked = _selectedFieldIds.Contains(field.ParameterId.GetIntValue())
                                        }).Where(s => filter.Passes(s.FieldName ?? string.Empty));

                    var parameters = notHiddenFields.Select(
                                        field =>
                                        new FieldParameterViewModel(doorSchedule.Id.GetIntValue())
                                        {
                                            RvtParameterId = field.ParameterId,
                                            RvtParameterElement = ParameterService.GetParameterElement(_document, field.ParameterId),
                                            RvtField = field,
                                            FieldName = field.ColumnHeading,
                                            TypeName = field.FieldType.ToString(),
                                            IsChecked = _selectedFieldIds.Contains(field.ParameterId.GetIntValue())
                                        }).Where(s => filter.Passes(s.FieldName ?? string.Empty));

                    schedules.Add(new ScheduleParametersNode()
                    {
                        RvtSchedule = doorSchedule,
                        Name = doorSchedule.Name,
                        FieldFormatting = new List<FieldFormattingNode>()
                    {
                        new FieldFormattingNode()
                        {
                            // Visible fields form the first group and hidden fields the second.
                            // UpdateScheduleFieldOrder relies on each group holding one of these
                            // subsets.
                            Fields = new System.Collections.ObjectModel.ObservableCollection<FieldParameterViewModel>(parameters),
                            Name = "Visible Field(s)",
                            IsExpanded = true
                        },
                                new FieldFormattingNode()
                        {
                            Fields = new System.Collections.ObjectModel.ObservableCollection<FieldParameterViewModel>(hiddenParameters),
                            Name = "Hidden Field(s)",
                            IsExpanded = true
                        }
                    },
                        IsExpanded = false
                    });
                }
            }

            // With no schedules, the previous _selectedParameterNode is left as it was.
            if (schedules.Any())
            {
                // Only the first schedule starts expanded.
                schedules.FirstOrDefault().IsExpanded = true;
                var fields = schedules.SelectMany(node => node.FieldFormatting).SelectMany(fieldF => fieldF.Fields).Where(f => f.IsChecked);
                _selectedParameterNode = new RetrievalParameterFieldFormattingNode()
                {
                    Fields = new System.Collections.ObjectModel.ObservableCollection<FieldParameterViewModel>(),
                    IsExpanded = true
                };
                // The selection goes to the first checked field in tree order: schedules in config
                // order, with the visible group before the hidden group.
                _selectedParameterNode.RelatedField = fields.FirstOrDefault();
            }
            // Assigning through the setter rewires the change handlers to the new nodes before
            // highlighting.
            Schedules = schedules;
            HighlightCurrentParameter();
        }

        /// <summary>
        /// Flattens every field node of every group, giving an empty sequence when Schedules is
        /// null.
        /// </summary>
        private IEnumerable<FieldParameterViewModel> AllFieldParameters =>
            Schedules?.SelectMany(node => node.FieldFormatting)
                .SelectMany(scheduleViewModel => scheduleViewModel.Fields) ?? new List<FieldParameterViewModel>();

        public System.Collections.ObjectModel.ObservableCollection<ScheduleParametersNode> Schedules
        {
            get => _schedules;
            set
            {
                // Detaches from the old nodes first, so the discarded tree stops calling
                // FieldParameterViewModelChanged and the new tree is attached exactly once.
                foreach (var field in AllFieldParameters)
                {
                    field.PropertyChanged -= FieldParameterViewModelChanged;
                }
                _schedules = value;
                foreach (var parameter in AllFieldParameters)
                {
                    parameter.PropertyChanged += FieldParameterViewModelChanged;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Schedules"));
            }
        }

        public IViewService ViewService { get; set; }

        public string Filter
        {
            get { return _filterExpression; }
            set
            {
                // Every change of the filter text rebuilds the tree.
                _filterExpression = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Filter"));
                RefreshNodes();
            }
        }

        public ParameterElement CurrentRvtParameterElement
        {
            get
            {
                // Returns the stored element only while some node in the current tree has a
                // parameter with the same definition id. A deleted element throws
                // InvalidObjectException, and the getter then returns null.
                try
                {
                    ElementId paramId = _currentRvtParameterElement?.GetDefinition().Id;
                    bool isParameterFromNodes = AllFieldParameters.Any(parameterField => parameterField.RvtParameterElement?.GetDefinition().Id == paramId);
                    return isParameterFromNodes ? _currentRvtParameterElement : null;
                }
                catch (InvalidObjectException)
                {
                    return null;
                }
            }
            set
            {
                if (_currentRvtParameterElement != value)
                {
                    _currentRvtParameterElement = value;
                }
                // Highlighting is redone on every assignment, even when the value is unchanged.
                HighlightCurrentParameter();
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs("CurrentRvtParameterElement"));
            }
        }

        /// <summary>
        /// Names a field for duplicate checks and warnings, in one of three ways. A field with no
        /// parameter id uses its column heading. An id without a ParameterElement is cast to
        /// BuiltInParameter and labelled, falling back to the heading if that lookup throws.
        /// Otherwise the ParameterElement's name is used.
        /// </summary>
        private string GetParameterName(FieldParameterViewModel model)
        {
            string name;
            if (model.RvtParameterId == null)
            {
                name = model.RvtField.ColumnHeading;
            }
            else if (model.RvtParameterElement == null)
            {
                try
                {
                    name = LabelUtils.GetLabelFor((BuiltInParameter)model.RvtParameterId.GetIntValue());
                }
                catch
                {
                    name = model.RvtField.ColumnHeading;
                }
            }
            else
            {
                name = model.RvtParameterElement.Name;
            }
            return name;
        }

        /// <summary>
        /// Runs the check path or the uncheck path for one field, then rebuilds _selectedFieldIds,
        /// with change handling suspended throughout.
        /// </summary>
        private void HandleParameterViewModelChanged(FieldParameterViewModel scheduleFieldNodeViewModel)
        {
            _modelChangedEventEnabled = false;
            bool shouldLookForFirstScheduleSelected = false;

            if (scheduleFieldNodeViewModel.IsChecked)
            {
                HandleCheckedParameter(scheduleFieldNodeViewModel);
            }
            else
            {
                shouldLookForFirstScheduleSelected = HandleUncheckedParameter(scheduleFieldNodeViewModel);
            }

            // The result of the uncheck path tells this pass to mark the first checked field as
            // selected and expand its schedule.
            UpdateSelectedFieldIds(scheduleFieldNodeViewModel, shouldLookForFirstScheduleSelected);
            _modelChangedEventEnabled = true;
        }

        private void HandleCheckedParameter(FieldParameterViewModel scheduleFieldNodeViewModel)
        {
            // The schedule view is activated before the selection changes, so the highlight drawn
            // while switching still uses the previous field. Setting CurrentRvtParameterElement
            // afterwards highlights the new one.
            OpenScheduleView(scheduleFieldNodeViewModel.RvtField.Schedule);
            // The duplicate warning is shown before the selection is updated and does not stop the
            // check.
            CheckForDuplicateParameterNames(scheduleFieldNodeViewModel);

            _selectedParameterNode.RelatedField = scheduleFieldNodeViewModel;
            CurrentRvtParameterElement = scheduleFieldNodeViewModel.RvtParameterElement;

            // Expands every group that holds a field of the same parameter element, across all
            // schedules.
            ExpandRelatedParameterFields();
        }

        private void CheckForDuplicateParameterNames(FieldParameterViewModel scheduleFieldNodeViewModel)
        {
            // Compares against every field in the tree, including the field itself, which
            // HasDuplicateParameterName never counts.
            bool hasDuplicate = AllFieldParameters.Any(fieldParam => HasDuplicateParameterName(fieldParam, scheduleFieldNodeViewModel));
            if (hasDuplicate)
            {
                ShowDuplicateParameterNamesWarning(GetParameterName(scheduleFieldNodeViewModel));
            }
        }

        /// <summary>
        /// Names match ignoring spaces and case, so "Door Mark" and "doormark" count as the same
        /// name. Matching names with different parameter ids are a duplicate. With equal ids, both
        /// null included, they count only within one schedule and only for a different field. A
        /// field compared with itself has equal field ids and gives false, and the same parameter
        /// in two schedules also gives false.
        /// </summary>
        private bool HasDuplicateParameterName(FieldParameterViewModel fieldParam, FieldParameterViewModel scheduleFieldNodeViewModel)
        {
            if (string.Equals(GetParameterName(fieldParam).Replace(" ", ""), GetParameterName(scheduleFieldNodeViewModel).Replace(" ", ""), StringComparison.OrdinalIgnoreCase))
            {
                int? firstId = fieldParam.RvtParameterId?.GetIntValue();
                int? secondId = scheduleFieldNodeViewModel.RvtParameterId?.GetIntValue();

                if (firstId == secondId)
                {
                    if (fieldParam.RvtField.Schedule.Id.GetIntValue() == scheduleFieldNodeViewModel.RvtField.Schedule.Id.GetIntValue())
                    {
                        // Both ids are overwritten with field ids. Swapping the sides does not
                        // matter for the inequality test.
                        secondId = fieldParam.RvtFieldFieldId?.IntegerValue;
                        firstId = scheduleFieldNodeViewModel.RvtFieldFieldId?.IntegerValue;
                        return firstId != secondId;
                    }
                    return false;
                }
                return true;
            }
            return false;
        }

        private void ExpandRelatedParameterFields()
        {
            foreach (var parameter in AllFieldParameters)
            {
                if (ShouldExpandParameter(parameter))
                {
                    ExpandFieldFormattingForParameter(parameter);
                }
            }
        }

        private bool ShouldExpandParameter(FieldParameterViewModel parameter)
        {
            // Nothing expands when there is no current element, and fields without a
            // ParameterElement never match.
            return CurrentRvtParameterElement == null ? false : parameter.RvtParameterElement?.Id == CurrentRvtParameterElement.Id;
        }

        private void ExpandFieldFormattingForParameter(FieldParameterViewModel parameter)
        {
            // Searches all schedules for groups that hold this node instance and expands them. The
            // schedule node itself is not expanded here.
            var fieldFormattingList = Schedules.SelectMany(sche => sche.FieldFormatting).Where(ff => ff.Fields.Contains(parameter)).ToList();
            foreach (var fieldFormatting in fieldFormattingList)
            {
                fieldFormatting.IsExpanded = true;
            }
        }

        /// <summary>
        /// Closes the unchecked field's schedule view, then activates the first schedule that still
        /// holds a checked field, if there is one. The selection is cleared either way and is set
        /// again by UpdateSelectedFieldIds. The return value says whether such a schedule exists.
        /// </summary>
        private bool HandleUncheckedParameter(FieldParameterViewModel scheduleFieldNodeViewModel)
        {
            CloseScheduleView(scheduleFieldNodeViewModel.RvtField.Schedule);
            var firstCheckedSchedule = GetFirstScheduleSelected();

            if (firstCheckedSchedule != null)
            {
                OpenScheduleView(firstCheckedSchedule.RvtSchedule);
                _selectedParameterNode.RelatedField = null;
                CurrentRvtParameterElement = null;
                return true;
            }

            _selectedParameterNode.RelatedField = null;
            CurrentRvtParameterElement = null;
            return false;
        }

        private void UpdateSelectedFieldIds(FieldParameterViewModel scheduleFieldNodeViewModel, bool shouldOpenFirstSchedule)
        {
            // Rebuilt from scratch on every change, so it holds only what the tree shows now.
            _selectedFieldIds = new List<int>();
            foreach (var scheduleViewModel in _schedules)
            {
                foreach (var fieldFormatting in scheduleViewModel.FieldFormatting)
                {
                    // The flag is passed by ref through every group, so only the first checked
                    // field in tree order gets IsSelected.
                    ProcessFieldParameters(fieldFormatting.Fields, scheduleFieldNodeViewModel, ref shouldOpenFirstSchedule, scheduleViewModel);
                }
            }
        }

        private void ProcessFieldParameters(System.Collections.ObjectModel.ObservableCollection<FieldParameterViewModel> fields, FieldParameterViewModel scheduleFieldNodeViewModel, ref bool shouldOpenFirstSchedule, ScheduleParametersNode node)
        {
            foreach (var fieldParameter in fields)
            {
                UpdateFieldParameterSelection(fieldParameter, ref shouldOpenFirstSchedule, node);
                AddToSelectedFieldIdsIfMatch(fieldParameter, scheduleFieldNodeViewModel);
            }
        }

        /// <summary>
        /// IsSelected ends true only for a checked field reached while the flag is still set. That
        /// field's schedule is expanded and the flag is cleared, and every other field is set to
        /// false. Example: with the flag set and fields A unchecked, B checked and C checked, A
        /// gets false, B true and C false.
        /// </summary>
        private void UpdateFieldParameterSelection(FieldParameterViewModel fieldParameter, ref bool shouldOpenFirstSchedule, ScheduleParametersNode node)
        {
            if (!fieldParameter.IsChecked ||
                (fieldParameter.IsChecked && !shouldOpenFirstSchedule))
            {
                fieldParameter.IsSelected = false;
            }
            else if (shouldOpenFirstSchedule)
            {
                node.IsExpanded = true;
                fieldParameter.IsSelected = true;
                shouldOpenFirstSchedule = false;
            }
            else
            {
                fieldParameter.IsSelected = false;
            }
        }

        /// <summary>
        /// Only checked fields with the same parameter id as the changed field are counted. The
        /// first of them becomes the selected field when the uncheck path has cleared it. For a
        /// field with a parameter id, its integer value is added to _selectedFieldIds.
        /// </summary>
        private void AddToSelectedFieldIdsIfMatch(FieldParameterViewModel fieldParameter, FieldParameterViewModel scheduleFieldNodeViewModel)
        {
            if (fieldParameter.IsChecked && fieldParameter.RvtParameterId == scheduleFieldNodeViewModel.RvtParameterId)
            {
                if (_selectedParameterNode.RelatedField == null)
                {
                    _selectedParameterNode.RelatedField = fieldParameter;
                    CurrentRvtParameterElement = fieldParameter.RvtParameterElement;
                }

                if (fieldParameter.RvtField.ParameterId != null)
                {
                    _selectedFieldIds.Add(fieldParameter.RvtField.ParameterId.GetIntValue());
                }
            }
        }

        /// <summary>
        /// Reacts only to IsChecked turning true, so a field unchecked directly raises nothing
        /// here. Setting IsChecked on alreadyCheckedParameter below re-enters this handler, but as
        /// an uncheck it is ignored.
        /// </summary>
        private void FieldParameterViewModelChanged(object sender, PropertyChangedEventArgs args)
        {
            if (_modelChangedEventEnabled)
            {
                var scheduleFieldNodeViewModel = sender as FieldParameterViewModel;
                if (args.PropertyName == "IsChecked" && scheduleFieldNodeViewModel.IsChecked)
                {
                    // Check if another parameter in the same Schedule is checked, if so, then uncheck it
                    FieldParameterViewModel alreadyCheckedParameter = AllFieldParameters.FirstOrDefault(p => p.RvtField != null && p.RvtField.Schedule.Id.GetIntValue() == scheduleFieldNodeViewModel.RvtField.Schedule.Id.GetIntValue() && p.IsChecked && p != scheduleFieldNodeViewModel);
                    // Keeps one checked field per schedule, comparing schedules by integer id. The
                    // old field runs the uncheck path first, then the new field runs the check
                    // path.
                    if (alreadyCheckedParameter != null)
                    {
                        alreadyCheckedParameter.IsChecked = false;
                        HandleParameterViewModelChanged(alreadyCheckedParameter);
                    }

                    HandleParameterViewModelChanged(scheduleFieldNodeViewModel);
                }
            }
        }

        private void CloseScheduleView(ViewSchedule viewSchedule)
        {
            IList<UIView> openedViews = _uiApp.ActiveUIDocument.GetOpenUIViews();
            // At least one view stays open: with one or no open views, nothing is closed.
            if (ClosingViewIsNotAllowed(openedViews))
            {
                return;
            }

            try
            {
                foreach (var uiv in openedViews)
                {
                    // Highlighting is cleared before each close. TurnOffHighligtning works on
                    // whichever view is active.
                    if (uiv.ViewId == viewSchedule.Id)
                    {
                        TurnOffHighligtning();
                        uiv.Close();
                    }
                }
            }
            catch (CloseViewFailedException ex)
            {
                // A failed close is only logged. Other exceptions reach the caller.
                LoggerService.LogInfo($"RETRIEVE: Error closing view. ViewId: {viewSchedule.Id}. Error message: {ex.Message}");
            }
        }

        /// <summary>
        /// Activates the schedule only when it is not null and not already active, and returns
        /// whether it switched. The highlight is removed in the old view before the switch and
        /// redrawn in the new one.
        /// </summary>
        private bool OpenScheduleView(ViewSchedule viewSchedule)
        {
            var viewId = _uiApp.ActiveUIDocument.ActiveView.Id;
            if (viewSchedule != null && viewId != viewSchedule.Id)
            {
                TurnOffHighligtning();
                _uiApp.ActiveUIDocument.ActiveView = viewSchedule;
                HighlightCurrentParameter();
                return true;
            }
            return false;
        }

        private bool ClosingViewIsNotAllowed(IList<UIView> openedViews)
        {
            return openedViews.Count <= 1;
        }

        /// <summary>
        /// Returns the first schedule in tree order that has a checked field in any of its groups,
        /// or null.
        /// </summary>
        private ScheduleParametersNode GetFirstScheduleSelected()
        {
            foreach (var scheduleViewModel in Schedules)
            {
                foreach (var fieldFormatting in scheduleViewModel.FieldFormatting)
                {
                    if (fieldFormatting.Fields.Any(f => f.IsChecked))
                    {
                        return scheduleViewModel;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Moves the items.
        /// </summary>
        /// <param name="fieldParameterViewModelTarget">The field parameter view model target.</param>
        /// <param name="fieldParameterViewModelToMove">The field parameter view model to move.</param>
        public void MoveItems(FieldParameterViewModel fieldParameterViewModelTarget, FieldParameterViewModel fieldParameterViewModelToMove)
        {
            // Highlighting is turned off before the order transaction commits and turned on again
            // afterwards.
            TurnOffHighligtning();

            (FieldFormattingNode fieldFormattingNode, ScheduleParametersNode scheduleModel) =
                FindAndMoveFieldParameters(fieldParameterViewModelTarget, fieldParameterViewModelToMove);

            // Null when no single group holds both nodes, for example when they are in different
            // schedules, or one is visible and the other hidden. In that case nothing is moved.
            if (fieldFormattingNode != null)
            {
                UpdateScheduleFieldOrder(fieldFormattingNode, scheduleModel);
            }

            HighlightCurrentParameter();
        }

        private (FieldFormattingNode fieldFormattingNode, ScheduleParametersNode scheduleModel) FindAndMoveFieldParameters(
            FieldParameterViewModel fieldParameterViewModelTarget, FieldParameterViewModel fieldParameterViewModelToMove)
        {
            FieldFormattingNode resultNode = null;
            ScheduleParametersNode scheduleModel = null;

            // Stops at the first schedule that has a group holding both nodes.
            for (int i = 0; i < Schedules.Count; i++)
            {
                scheduleModel = Schedules[i];
                if (TryMoveFieldInSchedule(scheduleModel, fieldParameterViewModelTarget, fieldParameterViewModelToMove, out resultNode))
                {
                    return (resultNode, scheduleModel);
                }
            }

            return (null, null);
        }

        private bool TryMoveFieldInSchedule(ScheduleParametersNode scheduleModel, FieldParameterViewModel target,
            FieldParameterViewModel toMove, out FieldFormattingNode resultNode)
        {
            resultNode = null;
            for (int i = 0; i < scheduleModel.FieldFormatting.Count; i++)
            {
                FieldFormattingNode fieldFormatting = scheduleModel.FieldFormatting[i];
                if (TryMoveFieldInFormatting(fieldFormatting, target, toMove))
                {
                    resultNode = fieldFormatting;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the moved node and inserts it at the target's old index. For [A,B,C,D], moving D
        /// onto B gives [A,D,B,C], so D lands before the target. Moving B onto D gives [A,C,D,B],
        /// so B lands after it, because the removal first shifts D down by one.
        /// </summary>
        private bool TryMoveFieldInFormatting(FieldFormattingNode fieldFormatting, FieldParameterViewModel target, FieldParameterViewModel toMove)
        {
            int indexTarget = -1;
            int indexToMove = -1;

            for (int j = 0; j < fieldFormatting.Fields.Count; j++)
            {
                if (fieldFormatting.Fields[j] == target)
                {
                    indexTarget = j;
                }
                if (fieldFormatting.Fields[j] == toMove)
                {
                    indexToMove = j;
                }
                if (indexTarget >= 0 && indexToMove >= 0)
                {
                    var fieldToMove = fieldFormatting.Fields[indexToMove];
                    fieldFormatting.Fields.RemoveAt(indexToMove);
                    fieldFormatting.Fields.Insert(indexTarget, fieldToMove);
                    return true;
                }
            }
            return false;
        }

        private void UpdateScheduleFieldOrder(FieldFormattingNode fieldFormattingNode, ScheduleParametersNode scheduleModel)
        {
            using (var t = new Transaction(_document, "Rearrange fields in schedule."))
            {
                t.Start();
                // The group holds only visible or only hidden fields, and maybe fewer still
                // because of the filter, so the schedule's other fields are appended in their
                // current order. Example: current order [v1,v2,h1,v3] with the visible group
                // reordered to [v3,v1,v2] gives [v3,v1,v2,h1].
                var newOrder = fieldFormattingNode.Fields.Select(foo => foo.RvtFieldFieldId).ToList();
                var currentOrder = scheduleModel.RvtSchedule.Definition.GetFieldOrder();
                if (currentOrder.Count > newOrder.Count)
                {
                    newOrder.AddRange(currentOrder.Where(i => !newOrder.Contains(i)));
                }
                scheduleModel.RvtSchedule.Definition.SetFieldOrder(newOrder);
                t.Commit();
            }
        }

        /// <summary>
        /// Draws the highlight in the active schedule view. The transaction group opens on the
        /// first call after a TurnOffHighligtning, so every style change that follows can be undone
        /// as one.
        /// </summary>
        public void HighlightCurrentParameter()
        {
            if (_transactionGroup == null)
            {
                _transactionGroup = new TransactionGroup(_document);
                _transactionGroup.Start("Select parameter.");
            }

            // Nothing is drawn unless a schedule view is active, but the group is still opened.
            if (_uiApp.ActiveUIDocument.ActiveView is ViewSchedule)
            {
                var viewSchedule = _uiApp.ActiveUIDocument.ActiveView as ViewSchedule;
                // Uses the backing field directly, not the checked getter.
                var paramId = _currentRvtParameterElement?.GetDefinition().Id;

                // Looks up the selected field again by field id in its own schedule's definition.
                // The result is null when no schedule node contains that field.
                ScheduleField mainField = Schedules.FirstOrDefault(s => s.FieldFormatting.Any(formatting => formatting.Fields.Contains(_selectedParameterNode.RelatedField)))?
                    .RvtSchedule.Definition.GetField(_selectedParameterNode.RelatedField.RvtFieldFieldId);

                foreach (var fieldId in viewSchedule.Definition.GetFieldOrder())
                {
                    ScheduleField scheduleField = viewSchedule.Definition.GetField(fieldId);

                    // A column matches when it is a visible field of the current parameter, or the
                    // field with the same index in the same schedule as the selected field. This
                    // lets a field without a parameter still be highlighted.
                    if ((!scheduleField.IsHidden && scheduleField.ParameterId != null && scheduleField.ParameterId == paramId) || ((mainField != null) && (mainField.Schedule.Id.GetIntValue() == scheduleField.Schedule.Id.GetIntValue()) && (mainField.FieldIndex == scheduleField.FieldIndex)))
                    {
                        var currentStyle = scheduleField.GetStyle();
                        // The style is saved the first time a field is highlighted and is never
                        // overwritten, so later restores use the style from before any highlight.
                        if (!_fieldDefaultCellStyle.ContainsKey(fieldId))
                        {
                            _fieldDefaultCellStyle.Add(fieldId, currentStyle);
                        }

                        using (var t = new Transaction(_document, "Highlight parameter."))
                        {
                            t.Start();
                            // Copies the current style and changes only the background, to a fixed
                            // colour. All override options are set so that the colour takes
                            // effect.
                            TableCellStyle cellStyle = new TableCellStyle(scheduleField.GetStyle())
                            {
                                BackgroundColor = new Autodesk.Revit.DB.Color(255, 204, 165)
                            };
                            TableCellStyleOverrideOptions overrideOptions = new TableCellStyleOverrideOptions();
                            overrideOptions.SetAllOverrides(true);
                            cellStyle.SetCellStyleOverrideOptions(overrideOptions);
                            scheduleField.SetStyle(cellStyle);
                            t.Commit();
                            // Goes on to the next column, so columns later in the field order are
                            // still visited.
                            continue;
                        }


                    }
                    else
                    {
                        // Columns passed before the match that were highlighted earlier get their
                        // saved background back.
                        if (_fieldDefaultCellStyle.ContainsKey(fieldId))
                        {
                            using (var t = new Transaction(_document, "Restore parameter column style."))
                            {
                                t.Start();
                                TableCellStyle cellStyle = new TableCellStyle(scheduleField.GetStyle())
                                {
                                    BackgroundColor = _fieldDefaultCellStyle[fieldId].BackgroundColor
                                };
                                TableCellStyleOverrideOptions overrideOptions = new TableCellStyleOverrideOptions();
                                overrideOptions.SetAllOverrides(true);
                                cellStyle.SetCellStyleOverrideOptions(overrideOptions);
                                scheduleField.SetStyle(cellStyle);
                                t.Commit();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restores the saved background of every saved field in the active schedule view, each in
        /// its own transaction. It then rolls back and drops the transaction group, so the
        /// highlight changes are undone together.
        /// </summary>
        public void TurnOffHighligtning()
        {
            if (_uiApp.ActiveUIDocument.ActiveView is ViewSchedule)
            {
                var viewSchedule = _uiApp.ActiveUIDocument.ActiveView as ViewSchedule;

                foreach (var fieldId in viewSchedule.Definition.GetFieldOrder())
                {
                    var scheduleField = viewSchedule.Definition.GetField(fieldId);
                    if (_fieldDefaultCellStyle.ContainsKey(fieldId))
                    {
                        using (var t = new Transaction(_document, "Reset parameter highlighting."))
                        {
                            t.Start();
                            var cellStyle = new TableCellStyle(scheduleField.GetStyle())
                            {
                                BackgroundColor = _fieldDefaultCellStyle[fieldId].BackgroundColor
                            };
                            var overrideOptions = new TableCellStyleOverrideOptions();
                            overrideOptions.SetAllOverrides(true);
                            cellStyle.SetCellStyleOverrideOptions(overrideOptions);
                            scheduleField.SetStyle(cellStyle);
                            t.Commit();
                        }
                    }
                }
            }

            // Edits that must persist run after this point, outside any group. The next
            // HighlightCurrentParameter opens a new one.
            if (_transactionGroup != null)
            {
                _transactionGroup.RollBack();
                _transactionGroup.Dispose();
                _transactionGroup = null;
            }
        }

        /// <summary>
        /// The message has a single BACK button, which closes it.
        /// </summary>
        private void ShowMultipleParametersWarning()
        {
            var warningViewModel = new ZenvatroMessageWindowViewModel
            {
                Header = "Multiple Parameters\nSelected",
                Message = "Choose only one parameter in which to populate the Hardware Set number value.",
                RightButtonText = "BACK",
            };
            warningViewModel.RightButtonCommand = warningViewModel.CloseCommand;
            ShowWarning(warningViewModel);
        }

        /// <summary>
        /// Shows the name found by GetParameterName inside the message's content control.
        /// </summary>
        private void ShowDuplicateParameterNamesWarning(string parameterName)
        {
            var warningViewModel = new ZenvatroMessageWindowViewModel
            {
                Header = "Duplicate Parameter Names Found!",
                RightButtonText = "BACK",
            };
            warningViewModel.RightButtonCommand = warningViewModel.CloseCommand;
            warningViewModel.RightButtonTooltipText = "Review parameters";
            warningViewModel.Content = new DuplicateParametersMessageControl()
            {
                ParameterName = parameterName
            };
            ShowWarning(warningViewModel);
        }

        /// <summary>
        /// Logs the header before handing the message to ViewService. When no window is given, null
        /// is passed on.
        /// </summary>
        private void ShowWarning(ZenvatroMessageWindowViewModel model, Window mainWindow = null)
        {
            LoggerService.LogInfo("RETRIEVE: Showing message \"" + model.Header + "\"");
            ViewService.ShowWarning(model, mainWindow);
        }

        #endregion
        #endregion



        #region IDisposable Implementation
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed cleanup happens only when called from Dispose. An open highlight group is rolled
        /// back so no highlight stays in the model; a failed rollback is logged, and the group is
        /// disposed anyway. Config is disposed here too, so this step owns it. The _disposed flag
        /// makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                if (_transactionGroup != null)
                {
                    try
                    {
                        _transactionGroup.RollBack();
                    }
                    catch (Exception ex)
                    {
                        LoggerService.LogInfo("Failed to roll back transaction group. It might have been already disposed or not started.");
                        LoggerService.LogException(ex);
                    }

                    _transactionGroup.Dispose();
                    _transactionGroup = null;
                }

                Config?.Dispose();
            }

            _disposed = true;
        }

        /// <summary>
        /// Only marks the object as disposed. The transaction group and Config are left untouched
        /// on this path.
        /// </summary>
        ~EditParameterViewModel()
        {
            Dispose(false);
        }
        #endregion

    }
}
