/*
 * Backs the wizard step where data options are chosen for retrieval, shown as one tree node per
 * retrieve parameter. The constructor builds the tree, loads the last saved selection from the
 * Revit document and applies its preset. From then on the model writes the selection back to the
 * document and to the config's DataOptionsSelection on every change. A non-Custom preset forces
 * its predefined check values and disables every option, while Custom enables them for editing.
 * IsChecked changes reach Save through handlers that the DataOptionsTreeViewNodes setter attaches
 * to each option.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Models.AdvRetrieve;
using SyvoVex.Services;
using SyvoVex.Views.AdvRetrieve;
using SyvoVex.Views.AdvRetrieve.Children;
using SyvoVex.Views.Export.Children;
using SyvoVex.Views.Import;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Export;

namespace SyvoVex.Views.Models.AdvRetrieve;

public class SelectDataOptionsViewModel : IAdvRetrieveStepViewModel
{
	/// <summary>
	/// Save writes nothing while this is null, so changes made before a preset is chosen are not
	/// persisted.
	/// </summary>
	private AdvRetrieveDataOptionPreset _selectedPreset;
	
	
	private Document _document;

	private RetrieveConfig _config;
	
	private List<DataOptionsTreeViewNode> _dataOptionsTreeViewNodes;
	
	/// <summary>
	/// Check states that a preset forces, matched to options by field name. StructuralAnalysis, for
	/// example, leaves Documents, Properties and Calculations unchecked and checks the other six
	/// fields it lists. Options whose names are not listed keep their current state.
	/// </summary>
	private readonly Dictionary<AdvRetrieveDataOptionPreset, List<KeyValuePair<AdvRetrieveField, bool>>> _predefinedValues = new Dictionary<AdvRetrieveDataOptionPreset, List<KeyValuePair<AdvRetrieveField, bool>>>
	{
		{
			AdvRetrieveDataOptionPreset.Get(AdvRetrieveDataOptionPreset.EnumCode.StructuralAnalysis),
			new List<KeyValuePair<AdvRetrieveField, bool>>
			{
				new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.Documents), false),
				new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.Materials), true),
				new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.Sections), true),
				new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.Layers), true),
				new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.Properties), false),
				new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.Calculations), false),
				new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.Geometry), true),
				new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.Panels), true),
				new KeyValuePair<AdvRetrieveField, bool>(AdvRetrieveField.Get(AdvRetrieveField.EnumCode.Openings), true)
			}
		},
		{
			AdvRetrieveDataOptionPreset.Get(AdvRetrieveDataOptionPreset.EnumCode.Full),
			AdvRetrieveField.All.Select((AdvRetrieveField option) => new KeyValuePair<AdvRetrieveField, bool>(option, true)).ToList()
		},
		{
			AdvRetrieveDataOptionPreset.Get(AdvRetrieveDataOptionPreset.EnumCode.Custom),
			AdvRetrieveField.All.Select((AdvRetrieveField option) => new KeyValuePair<AdvRetrieveField, bool>(option, true)).ToList()
		}
	};
	
	
	
	public RetrieveConfig Config => _config;

	/// <summary>
	/// Clearing is allowed only under the Custom preset, because every other preset disables the
	/// options and overwrites their values.
	/// </summary>
	public bool ClearAllEnabled
	{
		get
		{
			AdvRetrieveDataOptionPreset selectedPreset = SelectedPreset;
			if (selectedPreset == null)
			{
				return false;
			}
			return selectedPreset.Code == AdvRetrieveDataOptionPreset.EnumCode.Custom;
		}
	}
	public static List<AdvRetrieveDataOptionPreset> PresetOptions => AdvRetrieveDataOptionPreset.All;

	// ClearAll command
	public ICommand ClearAllCommand => new Command(
		delegate
		{
			// Each uncheck also triggers Save through DataOptionsViewModelChanged, so the document
			// is written once per option and once more below.
			foreach (DataOptionViewModel model in DataOptionsTreeViewNodes.SelectMany((DataOptionsTreeViewNode item) => item.DataOptionsViewModels))
			{
				model.IsChecked = false;
			}
			Save();
		});
	// ViewMore command
	public static ICommand ViewMoreCommand => new Command(delegate(object o)
	{
		// The window is owned by whatever the command parameter is; a parameter that is not a
		// Window leaves Owner null.
		ShowViewMore(o as Window, new ViewMoreViewModel("Select different options depending on the type of data you wish to populate in the active model.")
		{
			ButtonName = "CLOSE",
			ViewSizeToContent = SizeToContent.WidthAndHeight
		});
	});

	// ShowHelp command
	public static ICommand ShowHelpCommand => new Command(delegate(object o)
	{
		DetailLevelWindow detailLevelWindow = new DetailLevelWindow
		{
			Owner = (o as Window)
		};
		detailLevelWindow.ShowDialog();
	});

	internal static void ShowViewMore(Window mainWindow, ViewMoreViewModel viewModel)
	{
		ViewMoreWindow viewMoreWindow = new ViewMoreWindow
		{
			Owner = mainWindow,
			DataContext = viewModel
		};
		viewMoreWindow.ShowDialog();
	}

	/// <summary>
	/// Flattens all nodes in tree order, and yields null rather than an empty sequence while the
	/// tree has not been set.
	/// </summary>
	public IEnumerable<DataOptionViewModel> AllOptionViewModels => DataOptionsTreeViewNodes?.SelectMany((DataOptionsTreeViewNode modelNode) => modelNode.DataOptionsViewModels);

	public AdvRetrieveDataOptionPreset SelectedPreset
	{
		get
		{
			return _selectedPreset;
		}
		set
		{
			_selectedPreset = value;
			// Before the tree exists, such as during construction, the preset is only stored and
			// nothing is applied or saved.
			if (DataOptionsTreeViewNodes != null)
			{
				if (_selectedPreset.Code != AdvRetrieveDataOptionPreset.EnumCode.Custom)
				{
					// A preset with no entry in _predefinedValues makes this indexer throw
					// KeyNotFoundException.
					List<KeyValuePair<AdvRetrieveField, bool>> list = _predefinedValues[_selectedPreset];
					foreach (DataOptionViewModel model in AllOptionViewModels)
					{
						if (list.Any((KeyValuePair<AdvRetrieveField, bool> optionNameValuePair) => optionNameValuePair.Key.Name == model.Name))
						{
							// This assignment fires the option's IsChecked change, so Save runs
							// once per matched option before the final Save.
							model.IsChecked = list.First((KeyValuePair<AdvRetrieveField, bool> optionNameValuePair) => optionNameValuePair.Key.Name == model.Name).Value;
						}
						// All options are disabled, including those the preset does not list.
						model.IsEnabled = false;
					}
				}
				else if (_selectedPreset.Code == AdvRetrieveDataOptionPreset.EnumCode.Custom)
				{
					foreach (DataOptionViewModel model2 in DataOptionsTreeViewNodes.SelectMany((DataOptionsTreeViewNode node) => node.DataOptionsViewModels))
					{
						// Options keep the states left by the previous preset, so switching from
						// Full to Custom starts with everything checked.
						model2.IsEnabled = true;
					}
				}
				// Passes the same nodes in a new list, so the setter detaches and reattaches all
				// handlers and announces the change.
				DataOptionsTreeViewNodes = new List<DataOptionsTreeViewNode>(DataOptionsTreeViewNodes);
				this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DataOptionsTreeViewNodes"));
				Save();
			}
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ClearAllEnabled"));
		}
	}

	/// <summary>
	/// This step shows only Next, Previous and Cancel, and always allows moving in either
	/// direction.
	/// </summary>
	public Visibility NextVisibility => Visibility.Visible;

	public Visibility PreviousVisibility => Visibility.Visible;

	public Visibility CancelVisibility => Visibility.Visible;

	public Visibility SkipVisibility => Visibility.Collapsed;

	public Visibility ReportVisibility => Visibility.Collapsed;

	public Visibility RetrieveVisibility => Visibility.Collapsed;

	public Visibility CloseVisibility => Visibility.Collapsed;

	public Visibility UserPreferencesCheckBoxVisibility => Visibility.Collapsed;

	public bool CanNext => true;

	public bool CanPrevious => true;

	public bool SkipStep => false;

	public string Title => "Select Data Options";

	public string Description => "Select the appropriate level of detail you wish to retrieve.";

	public event PropertyChangedEventHandler PropertyChanged;

	public List<DataOptionsTreeViewNode> DataOptionsTreeViewNodes
	{
		get
		{
			return _dataOptionsTreeViewNodes;
		}
		set
		{
			// Handlers are removed from the old options before they are added to the new ones. An
			// option present in both lists therefore ends up with one subscription, not two.
			if (_dataOptionsTreeViewNodes != null)
			{
				foreach (DataOptionsTreeViewNode item in _dataOptionsTreeViewNodes)
				{
					foreach (DataOptionViewModel dataOptionsViewModel in item.DataOptionsViewModels)
					{
						dataOptionsViewModel.PropertyChanged -= DataOptionsViewModelChanged;
					}
				}
			}
			_dataOptionsTreeViewNodes = value;
			// The new value is enumerated without a null check, so it must not be null.
			foreach (DataOptionsTreeViewNode dataOptionsTreeViewNode in _dataOptionsTreeViewNodes)
			{
				foreach (DataOptionViewModel dataOptionsViewModel2 in dataOptionsTreeViewNode.DataOptionsViewModels)
				{
					dataOptionsViewModel2.PropertyChanged += DataOptionsViewModelChanged;
				}
			}
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DataOptionsTreeViewNodes"));
		}
	}

	private void DataOptionsViewModelChanged(object sender, PropertyChangedEventArgs args)
	{
		// Only IsChecked changes are persisted; IsEnabled and TooltipOnDisabled changes are
		// ignored.
		if (args.PropertyName == "IsChecked")
		{
			Save();
		}
	}

	public SelectDataOptionsViewModel(AdvRetrieveConfig config, Document document)
	{
		_document = document;
		_config = config;
		AdvRetrieveDataOptionsSelectionModel model = new AdvRetrieveDataOptionsPersistanceSchema().Load(_document);
		// The tree is assigned before stored values are applied, so the handlers are live. Save
		// still skips everything below because SelectedPreset is null until the preset is
		// assigned.
		DataOptionsTreeViewNodes = CreateNodes();
		if (!string.IsNullOrEmpty(model.DetailLevel))
		{
			// The saved model uses the preset name both as DetailLevel and as its only key, so
			// this lookup finds the list written by GetCurrentSelectionsModel.
			List<KeyValuePair<string, bool>> list = model.DataOptionsBySets[model.DetailLevel];
			foreach (DataOptionViewModel model2 in AllOptionViewModels)
			{
				// Options missing from the stored list keep the checked state given by
				// CreateNodes.
				if (list.Any((KeyValuePair<string, bool> optionNameValuePair) => optionNameValuePair.Key == model2.Name))
				{
					model2.IsChecked = list.First((KeyValuePair<string, bool> optionNameValuePair) => optionNameValuePair.Key == model2.Name).Value;
				}
			}
			// For a non-Custom preset, the predefined values then overwrite every option they
			// name.
			SelectedPreset = AdvRetrieveDataOptionPreset.Get(model.DetailLevel);
		}
		// When no detail level was stored, SelectedPreset is still null, so this writes nothing.
		// The options then stay checked and disabled, and the config gets the default below.
		Save();
		if ((_config as AdvRetrieveConfig).DataOptionsSelection == null)
		{
			(_config as AdvRetrieveConfig).DataOptionsSelection = new AdvRetrieveDataOptionsSelectionModel
			{
				DetailLevel = "Full Detail",
				DataOptionsBySets = new Dictionary<string, List<KeyValuePair<string, bool>>>()
			};
			List<KeyValuePair<string, bool>> value = new List<KeyValuePair<string, bool>>();
			(_config as AdvRetrieveConfig).DataOptionsSelection.DataOptionsBySets.Add("Full Detail", value);
		}
	}

	/// <summary>
	/// Builds one node per AdvRetrieveParameter holding its fields as checked options. The options
	/// start out disabled because DataOptionViewModel defaults IsEnabled to false, and only the
	/// Data node starts expanded. They are created before any handler is attached, so these initial
	/// IsChecked values cause no save.
	/// </summary>
	private List<DataOptionsTreeViewNode> CreateNodes()
	{
		List<DataOptionsTreeViewNode> nodes = new List<DataOptionsTreeViewNode>();
		foreach (AdvRetrieveParameter parameter in AdvRetrieveParameter.All)
		{
			List<DataOptionViewModel> dataOptions = new List<DataOptionViewModel>();
			foreach (AdvRetrieveField field in AdvRetrieveDataOptionSet.GetFieldsInParameter(parameter.Code))
			{
				dataOptions.Add(new DataOptionViewModel
				{
					IsChecked = true,
					Name = field.Name,
					DescriptionText = field.DescriptionText
				});
			}
			nodes.Add(new DataOptionsTreeViewNode
			{
				Name = parameter.Name,
				DataOptionsViewModels = dataOptions,
				IsExpanded = (parameter.Code == AdvRetrieveParameter.EnumCode.Data)
			});
		}
		return nodes;
	}

	private AdvRetrieveDataOptionsSelectionModel GetCurrentSelectionsModel()
	{
		AdvRetrieveDataOptionsSelectionModel advRetrieveDataOptionsSelectionModel = new AdvRetrieveDataOptionsSelectionModel
		{
			DetailLevel = SelectedPreset.Name,
			DataOptionsBySets = new Dictionary<string, List<KeyValuePair<string, bool>>>()
		};
		// Name and state of every option in tree order; options with the same name in different
		// nodes each get an entry.
		List<KeyValuePair<string, bool>> value = (from model in DataOptionsTreeViewNodes.SelectMany((DataOptionsTreeViewNode modelNode) => modelNode.DataOptionsViewModels)
			select new KeyValuePair<string, bool>(model.Name, model.IsChecked)).ToList();
		advRetrieveDataOptionsSelectionModel.DataOptionsBySets.Add(SelectedPreset.Name, value);
		return advRetrieveDataOptionsSelectionModel;
	}

	private void Save()
	{
		if (SelectedPreset != null)
		{
			AdvRetrieveDataOptionsSelectionModel modelToSave = GetCurrentSelectionsModel();
			// Writes through the persistence schema into the document, using the config's failures
			// preprocessor. The same model object then becomes the config's current selection.
			new AdvRetrieveDataOptionsPersistanceSchema().Save(_document, modelToSave, Config.FailuresPreprocessor);
			(_config as AdvRetrieveConfig).DataOptionsSelection = modelToSave;
		}
	}
}
