/*
 * Backs the schedule editor's parameter display dialog. RefreshNodes turns the editor's column
 * list into field view models sorted into three tree nodes: frozen, scheduled and non-scheduled.
 * The Nodes setter subscribes one handler to every field, and that handler records each user edit
 * in ChangesMadeByUser as a column-keyed (IsChecked, IsFrozen) pair. It also keeps the frozen
 * node's collection in step and turns back freezes beyond four fields or of unchecked fields. A
 * frozen field sits in both the frozen and scheduled nodes as the same object, so field sequences
 * are de-duplicated with Distinct.
 */
using Autodesk.Revit.DB;
using SyvoVex.Services.Classes.Extensions;
using SyvoVex.Services;
using SyvoVex.Views.Models.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Collections.ObjectModel;
using SyvoVex.Views.PlanTools.ScheduleEditor;
using System.Linq;
using System;
using System.Windows;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    internal class ParameterDisplayManagerViewModel : INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        /// Upper limit on frozen fields, checked in FieldParameterViewModelChanged; the frozen
        /// node's title repeats it.
        /// </summary>
        private const byte _maxCountOfFrozenParameters = 4;

        #endregion Constants

        #region Fields

        private Document _document;

        private List<ParameterDisplayManagerNode> _parameterDisplayManagerNodes;

        /// <summary>
        /// Holds only the columns the user touched: Item1 is the last recorded IsChecked and Item2
        /// the last recorded IsFrozen.
        /// </summary>
        public Dictionary<ZenvatroRvtScheduleEditorColumn, Tuple<bool, bool>> ChangesMadeByUser { get; }
        
        private List<ZenvatroRvtScheduleEditorColumn> _parametersVisibility;

        #endregion Fields

        #region Properties
        /// <summary>
        /// The same instance serves as the frozen node's Fields, so adding or removing here updates
        /// that node directly. RefreshNodes clears it rather than replacing it.
        /// </summary>
        private ObservableCollection<FieldParameterViewModel> FrozenFieldParameters
        {
            get;
            set;
        } = new ObservableCollection<FieldParameterViewModel>();
        #endregion Properties

        #region Constructors

        public ParameterDisplayManagerViewModel(ViewSchedule schedule, List<ZenvatroRvtScheduleEditorColumn> parametersVisibility)
        {
            // Kept for SchedulableField.GetName, which names the fields not yet in the schedule.
            _document = schedule.Document;
            
            CurrentSchedule = schedule;
            _parametersVisibility = parametersVisibility;

            ChangesMadeByUser = new Dictionary<ZenvatroRvtScheduleEditorColumn, Tuple<bool, bool>>();
        }

        #endregion Constructors

        #region Commands

        /// <summary>
        /// Closes the window passed as the parameter; any other parameter does nothing.
        /// </summary>
        public ICommand CloseCommand => new Command(o =>
        {
            (o as Window)?.Close();
        });

        #endregion Commands

        #region IPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion IPropertyChanged

        #region Methods

        private void FieldParameterViewModelChanged(object sender, PropertyChangedEventArgs args)
        {
            LoggerService.LogInfo($"ParameterDisplayManager: field parameter view model changed. Property name: {args.PropertyName}. Model changed events enabled: {_modelChangedEventEnabled}");

            if (_modelChangedEventEnabled)
            {
                // The flag stays cleared while the handler runs, so a PropertyChanged raised by
                // its own IsFrozen = false resets is logged but not handled again.
                _modelChangedEventEnabled = false;

                var fieldParameterViewModel = sender as FieldParameterViewModel;

                // A column's first event stores its current pair, so the branches below can carry
                // the earlier IsChecked forward in Item1.
                if (!ChangesMadeByUser.ContainsKey(fieldParameterViewModel.Column))
                {
                    ChangesMadeByUser.Add(fieldParameterViewModel.Column, new Tuple<bool, bool>(fieldParameterViewModel.IsChecked, fieldParameterViewModel.IsFrozen));
                }

                if (args.PropertyName == nameof(fieldParameterViewModel.IsChecked))
                {
                    ChangesMadeByUser[fieldParameterViewModel.Column] = new Tuple<bool, bool>(fieldParameterViewModel.IsChecked, fieldParameterViewModel.IsFrozen);
                    LoggerService.LogInfo($"ParameterDisplayManager: {fieldParameterViewModel.FieldName} is checked: {fieldParameterViewModel.IsChecked}");
                }
                else if (args.PropertyName == nameof(fieldParameterViewModel.IsFrozen))
                {
                    if (!fieldParameterViewModel.IsFrozen)
                    {
                        ChangesMadeByUser[fieldParameterViewModel.Column] = new Tuple<bool, bool>(ChangesMadeByUser[fieldParameterViewModel.Column].Item1, false);
                        FrozenFieldParameters.Remove(fieldParameterViewModel);
                        LoggerService.LogInfo($"ParameterDisplayManager: {fieldParameterViewModel.FieldName} is frozen: {fieldParameterViewModel.IsFrozen}");
                    }
                    else
                    {
                        if (fieldParameterViewModel.IsChecked)
                        {
                            // Counts distinct frozen fields, because frozen ones sit in two nodes.
                            // The freeze is accepted while that count is at most four; otherwise
                            // IsFrozen is turned back off and recorded as false.
                            if (_maxCountOfFrozenParameters >= AllFieldParameters.Distinct().Count(parameter => parameter.IsFrozen))
                            {
                                ChangesMadeByUser[fieldParameterViewModel.Column] = new Tuple<bool, bool>(ChangesMadeByUser[fieldParameterViewModel.Column].Item1, fieldParameterViewModel.IsFrozen);
                                FrozenFieldParameters.Add(fieldParameterViewModel);
                                LoggerService.LogInfo($"ParameterDisplayManager: {fieldParameterViewModel.FieldName} is frozen: {fieldParameterViewModel.IsFrozen}");
                            }
                            else
                            {
                                fieldParameterViewModel.IsFrozen = false;
                                ChangesMadeByUser[fieldParameterViewModel.Column] = new Tuple<bool, bool>(ChangesMadeByUser[fieldParameterViewModel.Column].Item1, false);
                            }
                        }
                        else
                        {
                            // Only checked fields may be frozen, so freezing an unchecked one is
                            // reverted.
                            fieldParameterViewModel.IsFrozen = false;
                            ChangesMadeByUser[fieldParameterViewModel.Column] = new Tuple<bool, bool>(ChangesMadeByUser[fieldParameterViewModel.Column].Item1, false);
                        }
                    }
                }

                _modelChangedEventEnabled = true;
            }
        }

        /// <summary>
        /// Replacing the nodes moves the handler. It is removed from every field of the old nodes
        /// and added once to each distinct field of the new ones, so a frozen field listed in two
        /// nodes is subscribed only once.
        /// </summary>
        public List<ParameterDisplayManagerNode> Nodes
        {
            get
            {
                return _parameterDisplayManagerNodes;
            }
            set
            {
                foreach (var field in AllFieldParameters)
                {
                    field.PropertyChanged -= new PropertyChangedEventHandler(FieldParameterViewModelChanged);
                }

                _parameterDisplayManagerNodes = value;

                foreach (var field in AllFieldParameters.Distinct())
                {
                    field.PropertyChanged += new PropertyChangedEventHandler(FieldParameterViewModelChanged);
                }

                if (PropertyChanged != null) PropertyChanged(this,
                        new PropertyChangedEventArgs(nameof(Nodes)));
            }
        }

        /// <summary>
        /// Flattens the fields of all nodes, listing frozen fields twice, and yields an empty list
        /// before Nodes is set.
        /// </summary>
        private IEnumerable<FieldParameterViewModel> AllFieldParameters => Nodes?.SelectMany(scheduleViewModel => scheduleViewModel.Fields) ?? (new List<FieldParameterViewModel>());
        public Visibility CloseVisibility => Visibility.Collapsed;
        /// <summary>
        /// Unchecks non-frozen fields first and frozen ones last, each only once, because Except
        /// and Union both drop repeats. ToList fixes the set before any handler changes
        /// FrozenFieldParameters.
        /// </summary>
        public ICommand ClearAllCommand => new Command(o =>
        {
            foreach (var parameter in AllFieldParameters.Except(FrozenFieldParameters).Union(FrozenFieldParameters).ToList())
            {
                parameter.IsChecked = false;
            }
        });
        private bool _modelChangedEventEnabled = true;

        /// <summary>
        /// Rebuilds the tree from _parametersVisibility. Visible columns go to the scheduled
        /// section, checked and keeping their frozen state. Hidden columns in the Hidden or
        /// Undefined state go to the hidden list, unchecked. Hidden NonScheduled columns go to the
        /// non-scheduled node, and a hidden column in any other state gets no entry.
        /// </summary>
        public void RefreshNodes()
        {
            // Hidden fields section
            var hiddenFields = new List<FieldParameterViewModel>();

            // Scheduled section
            var scheduleFields = new List<FieldParameterViewModel>();

            // Non-scheduled section
            var nonScheduledFields = new List<FieldParameterViewModel>();

            var resultScheduledFields = new List<FieldParameterViewModel>();

            foreach (var shownParameter in _parametersVisibility)
            {
                if (shownParameter.IsVisible)
                {
                    // A visible column not yet in the schedule has no ScheduleField, so its name
                    // and type come from SchedulableField and RvtField stays null.
                    if (shownParameter.RvtDisplayState == RvtParameterDisplayState.NonScheduled)
                    {
                        scheduleFields.Add(new FieldParameterViewModel
                        {
                            Column = shownParameter,
                            RvtParameter = shownParameter.RvtParameter,
                            RvtField = null,
                            ParameterId = shownParameter.RvtParameter?.Id,
                            IsHidden = false,
                            FieldName = shownParameter.SchedulableField.GetName(_document),
                            TypeName = shownParameter.SchedulableField.FieldType.ToString(),
                            IsChecked = true,
                            IsFrozen = shownParameter.IsFrozen
                        });
                    }
                    else
                    {
                        // The field is looked up in the schedule of the column's own table model,
                        // not in CurrentSchedule.
                        var nonNullField = ScheduleService.GetField(shownParameter.TableModel.Schedule, shownParameter.FieldId);
                        scheduleFields.Add(new FieldParameterViewModel
                        {
                            Column = shownParameter,
                            RvtParameter = shownParameter.RvtParameter,
                            ParameterId = shownParameter.RvtParameter?.Id,
                            RvtField = nonNullField,
                            IsHidden = false,
                            FieldName = nonNullField.GetName(),
                            TypeName = nonNullField.FieldType.ToString(),
                            IsChecked = true,
                            IsFrozen = shownParameter.IsFrozen
                        });
                    }
                }
                else if (shownParameter.RvtDisplayState == RvtParameterDisplayState.Hidden || shownParameter.RvtDisplayState == RvtParameterDisplayState.Undefined)
                {
                    var field = ScheduleService.GetField(shownParameter.TableModel.Schedule, shownParameter.FieldId);

                    hiddenFields.Add(new FieldParameterViewModel
                    {
                        Column = shownParameter,
                        RvtParameter = shownParameter.RvtParameter,
                        RvtField = field,
                        FieldName = field.GetName(),
                        TypeName = field.FieldType.ToString(),
                        IsChecked = false
                    });
                }
                else if (shownParameter.RvtDisplayState == RvtParameterDisplayState.NonScheduled)
                {
                    // A failure while building this entry is logged and the column is left out, so
                    // the rest of the refresh still runs.
                    try
                    {
                        nonScheduledFields.Add(new FieldParameterViewModel
                        {
                            Column = shownParameter,
                            RvtParameter = shownParameter.RvtParameter,
                            RvtField = null,
                            ParameterId = shownParameter.RvtParameter?.Id,
                            IsHidden = true,
                            FieldName = shownParameter.SchedulableField.GetName(_document),
                            TypeName = shownParameter.SchedulableField.FieldType.ToString(),
                            IsChecked = false
                        });
                    }
                    catch(Exception er)
                    {
                        LoggerService.LogInfo("Could not add field.");
                        LoggerService.LogException(er);
                        
                    }
                }
            }

            // Hidden fields are sorted by name with OrderByAlphaNumeric and placed after the
            // visible ones, which keep the column order.
            hiddenFields = hiddenFields.OrderByAlphaNumeric(field => field.FieldName).ToList();

            resultScheduledFields.AddRange(scheduleFields);
            resultScheduledFields.AddRange(hiddenFields);

            FrozenFieldParameters.Clear();

            // Frozen fields are taken only from visible columns; hidden entries never have
            // IsFrozen set, so they are never frozen.
            foreach (var frozenField in scheduleFields.Where(field => field.IsFrozen))
            {
                FrozenFieldParameters.Add(frozenField);
            }

            var nodes = new List<ParameterDisplayManagerNode>();

            nodes.Add(new ParameterDisplayManagerNode()
            {
                Name = "Frozen Parameters (4 Max)",
                Fields = FrozenFieldParameters,
                IsExpanded = false
            }); 
            
            nodes.Add(new ParameterDisplayManagerNode()
            {
                Name = "Scheduled Parameters",
                Fields = new ObservableCollection<FieldParameterViewModel>(resultScheduledFields),
                IsExpanded = false
            });

            nodes.Add(new ParameterDisplayManagerNode()
            {
                Name = "Non-Scheduled Parameters",
                Fields = new ObservableCollection<FieldParameterViewModel>(nonScheduledFields),
                IsExpanded = false
            });

            nodes[ 0 ].IsExpanded = true;

            // Assigning through the setter subscribes the handler to the new fields and raises
            // PropertyChanged for Nodes.
            Nodes = nodes;
        }

        public SyvoVex.Views.Models.Common.Command ViewMoreCommand => new Command((o) =>
        {
            ShowViewMore((Window)o, new ParameterDisplayViewMoreViewModel());
        });

        /// <summary>
        /// Opens the view-more window modally with mainWindow as its owner, and returns once the
        /// window closes. ViewMoreCommand expects its parameter to be a Window, because the cast
        /// throws otherwise.
        /// </summary>
        internal static void ShowViewMore(Window mainWindow, ParameterDisplayViewMoreViewModel viewModel)
        {
            // Bind view model
            var window = new ParameterDisplayViewMoreWindow();

            window.Owner = mainWindow;
            window.DataContext = viewModel;

            window.ShowDialog();
        }

        public ViewSchedule CurrentSchedule { get; set; }

        #endregion Methods
    }
    /// <summary>
    /// One tree node: a title, an expanded state that notifies the view, and the field collection
    /// it lists.
    /// </summary>
    class ParameterDisplayManagerNode : INotifyPropertyChanged
    {
        private bool _isExpanded;

        public string Name { get; set; }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                _isExpanded = value;

                if (PropertyChanged != null)
                    PropertyChanged(this,
                        new PropertyChangedEventArgs(nameof(IsExpanded)));
            }
        }

        public ObservableCollection<FieldParameterViewModel> Fields { get; set; }

        #region IPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion IPropertyChanged
    }
}
