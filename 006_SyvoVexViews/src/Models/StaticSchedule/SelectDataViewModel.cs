/*
 * Backs the static schedule step where the user picks which retrieve fields to include, with one
 * tree node per parameter group. A preset drives the checkboxes: a non-custom preset applies its
 * predefined values and locks every option, while the custom preset unlocks all options except two
 * that stay checked. Every option's PropertyChanged is hooked through the DataOptionsTreeViewNodes
 * setter, so each IsChecked notification rewrites the config's DataOptionsSelection via Save and
 * refreshes the three-state SelectAllOptions. The constructor builds the nodes before anything
 * else because SelectAllOptions and GetCurrentSelectionsModel read them without a null check.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SyvoVex.Models;
using SyvoVex.Models.AdvRetrieve;
using SyvoVex.Models.StaticSchedule;
using SyvoVex.Views.AdvRetrieve.Children;
using SyvoVex.Views.Export.Children;
using SyvoVex.Views.Manager;
using SyvoVex.Views.Models;
using SyvoVex.Views.Models.AdvRetrieve;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Export;
using SyvoVex.Views.StaticSchedule.Children;

namespace SyvoVex.Views.Models.StaticSchedule;

internal class SelectDataViewModel : IStaticScheduleStepViewModel
{
    #region Private Fields

    /// <summary>
    /// Exposed through Config; Save replaces its DataOptionsSelection with a fresh snapshot on each
    /// recorded change.
    /// </summary>
    private readonly StaticScheduleConfig _config;
    /// <summary>
    /// Last computed or applied select-all state; the SelectAllOptions setter reads it when it is
    /// handed null.
    /// </summary>
    private bool? _selectAllSheets = false;
    private List<DataOptionsTreeViewNode> _dataOptionsTreeViewNodes;

    #endregion

    public SelectDataViewModel(StaticScheduleConfig config)
    {
        _config = config;
        // Assigning through the setter subscribes to every option's PropertyChanged; nothing was
        // hooked before, so nothing is unsubscribed.
        DataOptionsTreeViewNodes = CreateNodes();
        // Runs after the nodes exist so the snapshot can read them; with the default Full Detail
        // preset it records every option as checked.
        Save();
        // Still null only when Save wrote nothing, which means no Full Detail preset was found;
        // the stored default then names Full Detail with an empty option list.
        if (_config.DataOptionsSelection == null)
        {
            _config.DataOptionsSelection = new AdvRetrieveDataOptionsSelectionModel();
            var selectionModel = new AdvRetrieveDataOptionsSelectionModel
            {
                DetailLevel = "Full Detail",
                DataOptionsBySets = new Dictionary<string, List<KeyValuePair<string, bool>>>()
            };
            var list = new List<KeyValuePair<string, bool>>();
            selectionModel.DataOptionsBySets.Add("Full Detail", list);
            _config.DataOptionsSelection = selectionModel;
        }
    }

    #region Public Properties

    public IEnumerable<DataOptionViewModel> AllOptionViewModels
    {
        get
        {
            return DataOptionsTreeViewNodes?
                .SelectMany(modelNode => modelNode.DataOptionsViewModels);
        }
    }

    /// <summary>
    /// Opens the detail level window as a modal dialog owned by the command parameter; a parameter
    /// that is not a Window leaves it without an owner. A new Command is built on each read.
    /// </summary>
    public ICommand ShowInfoCommand
    {
        get
        {
            return new Command(windowObject => ShowViewMore(windowObject as Window));
        }
    }

    /// <summary>
    /// Same pattern, but shows the generic view-more window with a fixed help text and a CLOSE
    /// button.
    /// </summary>
    public ICommand ShowHelpCommand
    {
        get
        {
            return new Command(windowObject => ShowViewMore(
                windowObject as Window,
                new ViewMoreViewModel("Select different options depending on the type of data you wish to populate in the active model.")
                {
                    ButtonName = "CLOSE",
                }));
        }
    }

    /// <summary>
    /// Defaults to the Full Detail preset; FirstOrDefault leaves it null if the preset list has
    /// none, which Save and SelectingEnabled tolerate.
    /// </summary>
    private AdvRetrieveDataOptionPreset _selectedPreset = PresetOptions.FirstOrDefault(p => p.Code == AdvRetrieveDataOptionPreset.EnumCode.FullDetailAdvRetrieveDataOptionPreset);

    public AdvRetrieveDataOptionPreset SelectedPreset
    {
        get { return _selectedPreset; }
        // The new value is stored first because each IsChecked notification reaches
        // DataOptionsViewModelChanged, whose Save records the selection under SelectedPreset.Name.
        // Example with the schedule preset: an option whose name matches a listed field takes that
        // field's value, an unlisted option keeps its current check, every option is disabled, and
        // the two HW Set names are forced checked even where the list says false.
        set
        {
            _selectedPreset = value;
            if (DataOptionsTreeViewNodes != null)
            {
                if(_selectedPreset.Code != AdvRetrieveDataOptionPreset.EnumCode.CustomDataOptionPreset)
                {
                    // The indexer throws if the preset has no entry in _predefinedValues; matching
                    // below is by field name, not by field object.
                    List<KeyValuePair<AdvRetrieveField, bool>> predefinedOptions = _predefinedValues[_selectedPreset];
                    foreach (DataOptionViewModel? model in AllOptionViewModels)
                    {
                        if (predefinedOptions.Any(optionNameValuePair => optionNameValuePair.Key.Name == model.Name))
                        {
                            model.IsChecked = predefinedOptions.First(optionNameValuePair => optionNameValuePair.Key.Name == model.Name).Value;
                        }

                        model.IsEnabled = false;
                        // These two names stay checked under every preset; the custom branch and
                        // the clear path keep them on too.
                        if (model.Name == "HW Set Original Id" || model.Name == "HW Set Number")
                        {
                            model.IsChecked = true;
                        }
                    }
                }
                else if(_selectedPreset.Code == AdvRetrieveDataOptionPreset.EnumCode.CustomDataOptionPreset)
                {
                    // Custom keeps each option's current check and only unlocks editing, except
                    // for the two HW Set names, which stay locked and checked.
                    foreach (DataOptionViewModel? model in DataOptionsTreeViewNodes.SelectMany(node => node.DataOptionsViewModels))
                    {
                        if (model.Name == "HW Set Original Id" || model.Name == "HW Set Number")
                        {
                            model.IsEnabled = false;
                            model.IsChecked = true;
                        }
                        else
                        {
                            model.IsEnabled = true;
                        }
                    }
                }

                // A new list holding the same nodes gives bindings a changed reference to redraw
                // from; the setter unhooks and rehooks the same options, so each keeps one
                // subscription.
                DataOptionsTreeViewNodes = new List<DataOptionsTreeViewNode>(DataOptionsTreeViewNodes);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DataOptionsTreeViewNodes)));
                // Stores the final state, after the forced HW Set checks.
                Save();
            }
            // Raised even without nodes, because both values depend on the preset code.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectAllOptions)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectingEnabled)));
        }
    }

    /// <summary>
    /// Static so that the _selectedPreset field initializer is able to use it.
    /// </summary>
    public static List<AdvRetrieveDataOptionPreset> PresetOptions => AdvRetrieveDataOptionPreset.All;

    internal static void ShowViewMore(Window mainWindow, ViewMoreViewModel viewModel)
    {
        var viewMoreWindow = new ViewMoreWindow { Owner = mainWindow, DataContext = viewModel };
        viewMoreWindow.ShowDialog();
    }

    /// <summary>
    /// This overload opens the detail level window instead; both overloads block until the dialog
    /// closes.
    /// </summary>
    internal static void ShowViewMore(Window mainWindow)
    {
        var viewMoreWindow = new DetailLevelWindow { Owner = mainWindow };
        viewMoreWindow.ShowDialog();
    }

    public List<DataOptionsTreeViewNode> DataOptionsTreeViewNodes
    {
        get { return _dataOptionsTreeViewNodes; }
        // Handlers are removed from the old list's options before they are added to the new ones,
        // so an option present in both keeps exactly one handler. A null value throws at the
        // second foreach.
        set
        {
            if(_dataOptionsTreeViewNodes != null)
            {
                foreach (var node in _dataOptionsTreeViewNodes)
                {
                    foreach (var vm in node.DataOptionsViewModels)
                    {
                        vm.PropertyChanged -= DataOptionsViewModelChanged;
                    }
                }
            }
            _dataOptionsTreeViewNodes = value;
            foreach (DataOptionsTreeViewNode? node in _dataOptionsTreeViewNodes)
            {
                foreach (DataOptionViewModel? vm in node.DataOptionsViewModels)
                {
                    vm.PropertyChanged += DataOptionsViewModelChanged;
                }
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DataOptionsTreeViewNodes)));
        }
    }

    /// <summary>
    /// Predefined checks per preset, keyed by preset and matched to options by field name. The
    /// schedule preset lists fifteen fields explicitly, while Full Detail maps every field to true.
    /// The SelectedPreset setter needs the chosen preset to equal one of these keys.
    /// </summary>
    private Dictionary<AdvRetrieveDataOptionPreset, List<KeyValuePair<AdvRetrieveField, bool>>> _predefinedValues { get; } = new Dictionary<AdvRetrieveDataOptionPreset, List<KeyValuePair<AdvRetrieveField, bool>>>
    {
        {
            AdvRetrieveDataOptionPreset.Get(AdvRetrieveDataOptionPreset.EnumCode.ScheduleAdvRetrieveDataOptionPreset), new List<KeyValuePair<AdvRetrieveField, bool>>
            {
                new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.Departure), false),
                new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.Arrival), true),
                new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.ScheduleRun), true),
                new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.Destination), true),
                new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.HwSetName), false),
                new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.HwSetNumber), false),
                new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.HwSetId), true),
                new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.Revision), true),
                new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.RevisionDate), true),
                new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.RevisionComment), true),
                new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.Info), true),
                new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.Owner), false),
                new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.Creator), false),
                new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.LogDateCreated), false),
                new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.LogDateUpdated), false),
            }
        },
        { AdvRetrieveDataOptionPreset.Get(AdvRetrieveDataOptionPreset.EnumCode.FullDetailAdvRetrieveDataOptionPreset), AdvRetrieveField.All.Select(option => new KeyValuePair<AdvRetrieveField, bool>(option, true)).ToList() },
        { AdvRetrieveDataOptionPreset.Get(AdvRetrieveDataOptionPreset.EnumCode.CustomDataOptionPreset), AdvRetrieveField.All.Select(option => new KeyValuePair<AdvRetrieveField, bool>(option, true)).ToList() },
    };

    public bool? SelectAllOptions
    {
        get
        {
            // Schedule always reports indeterminate and Full Detail always reports checked,
            // whatever the options hold. Other presets derive the state from the checks: mixed
            // gives null, all checked gives true, and all unchecked or no options gives false. The
            // result is cached in _selectAllSheets for the setter.
            switch (_selectedPreset.Code)
            {
                case AdvRetrieveDataOptionPreset.EnumCode.ScheduleAdvRetrieveDataOptionPreset:
                    _selectAllSheets = null;
                    break;
                case AdvRetrieveDataOptionPreset.EnumCode.FullDetailAdvRetrieveDataOptionPreset:
                    _selectAllSheets = true;
                    break;
                default:
                    {
                        if (AllOptionViewModels.Any(s => s.IsChecked)
                            && AllOptionViewModels.Any(s => !s.IsChecked))
                        {
                            _selectAllSheets = null;
                        }
                        else if (AllOptionViewModels.Any())
                        {
                            if (AllOptionViewModels.All(s => s.IsChecked))
                            {
                                _selectAllSheets = true;
                            }
                            else
                            {
                                _selectAllSheets = false;
                            }
                        }
                        else
                        {
                            _selectAllSheets = false;
                        }

                        break;
                    }
            }

            return _selectAllSheets;
        }
        set
        {
            // True checks all and false clears. Null checks all only when the cached state was
            // already null, and otherwise clears. Example: after a clear the cache is null, so a
            // following null checks everything and sets the cache to true.
            if (value ?? (_selectAllSheets is null))
            {
                foreach (DataOptionViewModel? viewModel in AllOptionViewModels)
                {
                    viewModel.IsChecked = true;
                }

                _selectAllSheets = true;
            }
            else
            {
                foreach (DataOptionViewModel? viewModel in AllOptionViewModels)
                {
                    // Clearing leaves the two HW Set names checked and caches null rather than
                    // false.
                    viewModel.IsChecked = viewModel.Name == "HW Set Original Id" || viewModel.Name == "HW Set Number";
                }

                _selectAllSheets = null;
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectAllOptions)));
        }
    }

    /// <summary>
    /// Only the custom preset lets the user edit single options; false while no preset is selected.
    /// </summary>
    public bool SelectingEnabled => SelectedPreset?.Code == AdvRetrieveDataOptionPreset.EnumCode.CustomDataOptionPreset;

    public ICommand ClearAllCommand
    {
        get
        {
            // Unchecks everything, then the SelectAllOptions setter puts the two HW Set names
            // back; each unchecked option also saves through DataOptionsViewModelChanged.
            return new Command(_ =>
            {
                foreach (DataOptionViewModel? viewModel in AllOptionViewModels)
                {
                    viewModel.IsChecked = false;
                }

                SelectAllOptions = false;
            });
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Both DetailLevel and the single dictionary key are the preset name, and the key maps to name
    /// and check pairs in tree order. Needs a selected preset and built nodes; Save checks only the
    /// preset.
    /// </summary>
    private AdvRetrieveDataOptionsSelectionModel GetCurrentSelectionsModel()
    {
        var selectionModel = new AdvRetrieveDataOptionsSelectionModel
        {
            DetailLevel = SelectedPreset.Name,
            DataOptionsBySets = new Dictionary<string, List<KeyValuePair<string, bool>>>()
        };
        var list = DataOptionsTreeViewNodes
            .SelectMany(modelNode => modelNode.DataOptionsViewModels)
            .Select(model => new KeyValuePair<string, bool>(model.Name, model.IsChecked)).ToList();
        selectionModel.DataOptionsBySets.Add(SelectedPreset.Name, list);
        return selectionModel;
    }

    private void DataOptionsViewModelChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        // Only IsChecked changes are saved, but any option property change re-raises
        // SelectAllOptions so the header checkbox follows enable changes as well.
        if(args.PropertyName == "IsChecked")
        {
            Save();
        }
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectAllOptions)));
    }

    private void Save()
    {
        // With no preset selected nothing is written, and the config keeps its previous selection.
        if (SelectedPreset != null)
        {
            AdvRetrieveDataOptionsSelectionModel selectionsModel = GetCurrentSelectionsModel();
            _config.DataOptionsSelection = selectionsModel;
        }
    }

    /// <summary>
    /// Builds one node per parameter group in AdvRetrieveParameter.All, with every field starting
    /// checked; only the Basic group starts expanded. The tooltip's embedded newlines break it over
    /// three lines.
    /// </summary>
    private List<DataOptionsTreeViewNode> CreateNodes()
    {
        var returnList = new List<DataOptionsTreeViewNode>();
        foreach (AdvRetrieveParameter? group in AdvRetrieveParameter.All)
        {
            var viewModels = new List<DataOptionViewModel>();

            foreach (AdvRetrieveField? option in AdvRetrieveDataOptionSet.GetFieldsInParameter(group.Code))
            {
                viewModels.Add(new DataOptionViewModel
                {
                    IsChecked = true,
                    Name = option.Name,
                    TooltipOnDisabledText = "This option is\npredefined and can\nnot be edited",
                });
            }

            returnList.Add(new DataOptionsTreeViewNode
            {
                Name = group.Name,
                DataOptionsViewModels = viewModels,
                IsExpanded = group.Code == AdvRetrieveParameter.EnumCode.Basic
            });
        }

        return returnList;
    }

    /// <summary>
    /// Navigation for this step is fixed: both directions are allowed, and only Next, Previous and
    /// Cancel are shown.
    /// </summary>
    public bool CanNext => true;
    public bool CanPrevious => true;
    public Visibility NextVisibility => Visibility.Visible;
    public Visibility PreviousVisibility => Visibility.Visible;
    public Visibility CancelVisibility => Visibility.Visible;
    public Visibility RetrieveVisibility => Visibility.Collapsed;
    public Visibility CloseVisibility => Visibility.Collapsed;
    public Visibility ReportVisibility => Visibility.Collapsed;

    /// <summary>
    /// Exposes the config that Save updates.
    /// </summary>
    public StaticScheduleConfig Config => _config;

    #endregion

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
}
