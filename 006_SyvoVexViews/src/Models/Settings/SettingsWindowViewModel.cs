/*
 * Builds and drives the settings window. The constructor copies guide-tour flags from
 * GuideTourSettings.Default into the shared SettingsManagerModel. CreateNodes then turns that
 * model into a tree of category nodes and option rows. Save writes the model back through the
 * Revit event handler and into GuideTourSettings.Default. Option rows read and write the same
 * _config object, so edits in the tree change what Save later writes. The two group toggles call
 * back through ToggleChanged to enable or clear their sibling rows.
 */
using SyvoVex.Views.Export.Children;
using SyvoVex.Services;
using SyvoVex.Services.Classes;
using SyvoVex.Models;
using SyvoVex.Views.ExternalEventProcessing;
using SyvoVex.Views.Models;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Export;
using SyvoVex.Views.Models.GuideTourSettings;
using SyvoVex.Views.Models.Settings.Commands;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Autodesk.Revit.UI;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using System.IO;

namespace SyvoVex.Views.Models.Settings
{
    using GuideTourSettings = SyvoVex.Views.Models.GuideTourSettings.GuideTourSettings;

    public class SettingsWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared with every guidance and reminder option built in CreateNodes. It must hold the
        /// guidance settings before CreateNodes runs, because the option initializers read them.
        /// </summary>
        private SettingsManagerModel _config;
        /// <summary>
        /// Set once in the constructor; it gates the premium guidance rows and their toggle in
        /// CreateNodes.
        /// </summary>
        private readonly bool _isRevitPremium;
        private readonly RevitEventHandler _revitEventHandler;

        private List<SettingsManagerTreeViewNode> _dataOptionsTreeViewNodes;

        public System.Windows.Input.ICommand CancelCommand { get; }
        public System.Windows.Input.ICommand CloseCommand { get; }
        public System.Windows.Input.ICommand ApplyCommand { get; set; }
        public System.Windows.Input.ICommand SettingToggleCommand { get; set; }


        /// <summary>
        /// Opens the view-more dialog over mainWindow with the given view model as DataContext.
        /// ShowDialog blocks the caller until the dialog closes.
        /// </summary>
        internal static void ShowViewMore(Window mainWindow, ViewMoreViewModel viewModel)
        {
            var viewMoreWindow = new ViewMoreWindow
            {
                Owner = mainWindow,
                DataContext = viewModel,
            };
            viewMoreWindow.ShowDialog();
        }


        /// <summary>
        /// Fixed values: the Cancel button is always shown and the Close button is always hidden.
        /// </summary>
        public Visibility CancelVisibility { get { return Visibility.Visible; } }
        public Visibility CloseVisibility { get { return Visibility.Hidden; } }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Exposes the top-level category nodes; the setter moves the logging handler from the old
        /// options to the new ones before announcing the change.
        /// </summary>
        public List<SettingsManagerTreeViewNode> SettingsNodes
        {
            get
            {
                return _dataOptionsTreeViewNodes;
            }
            set
            {
                // Detach from the previous tree first, so replaced options no longer report here
                // and assigning the same list again does not attach the handler twice.
                if (_dataOptionsTreeViewNodes != null)
                {
                    foreach (var parent in _dataOptionsTreeViewNodes)
                    {
                        foreach (var option in parent.DataOptionsViewModels)
                        {
                            if (option is SettingsManagerOptionViewModel settingsManagerOptionViewModel)
                            {
                                settingsManagerOptionViewModel.PropertyChanged -= SettingsManagerOptionViewModelChanged;
                            }
                        }
                    }
                }

                _dataOptionsTreeViewNodes = value;

                // Only direct children of each top-level node are subscribed. The rows inside
                // nested nodes such as Base Features and Premium Features sit one level deeper and
                // are not reached by this loop.
                foreach (var parent in _dataOptionsTreeViewNodes)
                {
                    foreach (var option in parent.DataOptionsViewModels)
                    {
                        if (option is SettingsManagerOptionViewModel settingsManagerOptionViewModel)
                        {
                            settingsManagerOptionViewModel.PropertyChanged += SettingsManagerOptionViewModelChanged;
                        }
                    }
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SettingsNodes)));
            }
        }

        /// <summary>
        /// Logs the name of whichever option raised PropertyChanged, for any property. A sender of
        /// another type gives a null name, which concatenates as empty.
        /// </summary>
        private void SettingsManagerOptionViewModelChanged(object sender, PropertyChangedEventArgs args)
        {
            LoggerService.LogInfo((sender as SettingsManagerOptionViewModel)?.Name + " option changed.");
        }

        /// <summary>
        /// Order matters here. The guidance settings are loaded into _config before CreateNodes
        /// because its initializers read them. Save then runs at the end of construction, so the
        /// loaded values are written straight back before any user edit.
        /// </summary>
        public SettingsWindowViewModel(
            SettingsManagerModel config,
            bool isRevitPremium,
            RevitEventHandler revitEventHandler)
        {
            LoggerService.LogInfo("SettingsWindowViewModel initialization started.");

            _config = config;
            _isRevitPremium = isRevitPremium;
            _revitEventHandler = revitEventHandler;

            _config.ShowAllWorkflowGuidance = GuideTourSettings.Default.SettingsManagerIsShowGuideTourAllViews;

            // Replaces any guidance settings already on the passed config with new objects read
            // from GuideTourSettings.Default.
            _config.BaseFeaturesGuidanceSettings = GetBaseFeaturesGuidanceSettings();
            _config.PremiumFeaturesGuidanceSettings = GetPremiumFeaturesGuidanceSettings();

            SettingsNodes = CreateNodes();

            Save();

            // The command parameter is cast directly to Window, so it must be the window to close;
            // any other argument throws.
            CloseCommand = new Command(o =>
            {
                LoggerService.LogInfo("SETTINGS: CloseCommand execution started");
                Window window = (Window)o;
                window.Close();
            });

            // Saves the current model, then closes the window if one is passed; a missing or
            // non-Window parameter only skips the close.
            ApplyCommand = new Command(argObj =>
            {
                LoggerService.LogInfo("SETTINGS: ApplyCommand execution started");
                Save();
                (argObj as Window)?.Close();
            });

            SettingToggleCommand = new Command(o =>
            {
                LoggerService.LogInfo("SETTINGS: ApplyCommand execution started");
                var t = o as ToggleButton;
                var isChecked = t.IsChecked;
            });
        }

        /// <summary>
        /// Builds four top-level categories in display order: Workflow Guidance, Reminders,
        /// Temporary Files and the active data category. Workflow Guidance holds the overall
        /// guidance row plus two expanded child nodes, one for base features and one for premium
        /// features. Guidance and reminder rows receive _config, so their state lives in the shared
        /// model. The temporary-file and clear rows are plain SettingsManagerOptionViewModel
        /// instances without it.
        /// </summary>
        private List<SettingsManagerTreeViewNode> CreateNodes()
        {
            LoggerService.LogInfo("SETTINGS: Creating settings manager category nodes.");

            var result = new List<SettingsManagerTreeViewNode>();

            // Workflow Guidance -> Base Features

            var baseFeaturesOptionViewModels = new ObservableCollection<TreeViewNode>();

            // Group switch for base features. Its ToggleChanged is wired to
            // HandleBaseFeaturesGuidanceToggleChanged, which enables or disables the four rows
            // added after it.
            var showAllBaseFeaturesGuidanceOptionModel = new ShowAllBaseFeaturesGuidanceOptionViewModel(_config)
            {
                NameVisibility = Visibility.Hidden,
                ToggleButtonVisibility = Visibility.Visible,
                CheckBoxVisibility = Visibility.Hidden,
                DescriptionTextVisibility = Visibility.Hidden,
                DescriptionSmallTextVisibility = Visibility.Hidden,
                SubHeaderTextVisibility = Visibility.Visible,
                SubHeaderText = "Show / Hide"
            };

            showAllBaseFeaturesGuidanceOptionModel.ToggleChanged += HandleBaseFeaturesGuidanceToggleChanged;

            baseFeaturesOptionViewModels.Add(showAllBaseFeaturesGuidanceOptionModel);

            // Base feature rows start enabled only when the group's show-all flag is on, matching
            // what the toggle handler sets when the switch changes.
            baseFeaturesOptionViewModels.Add(
             new ShowSendGuidanceOptionViewModel(_config)
             {
                 NameVisibility = Visibility.Hidden,
                 DescriptionText = "Send to Braledor",
                 IsEnabled = _config.BaseFeaturesGuidanceSettings.ShowAllFeaturesGuidance
             });
            baseFeaturesOptionViewModels.Add(
            new ShowRetrieveGuidanceOptionViewModel(_config)
            {
                NameVisibility = Visibility.Hidden,
                DescriptionText = "Retrieve from Braledor",
                IsEnabled = _config.BaseFeaturesGuidanceSettings.ShowAllFeaturesGuidance
            });
            baseFeaturesOptionViewModels.Add(
            new ShowRdrGuidanceOptionViewModel(_config)
            {
                NameVisibility = Visibility.Hidden,
                DescriptionText = "Room to Door Renumbering (RDR)",
                IsEnabled = _config.BaseFeaturesGuidanceSettings.ShowAllFeaturesGuidance
            });
            baseFeaturesOptionViewModels.Add(
            new ShowExportGuidanceOptionViewModel(_config)
            {
                NameVisibility = Visibility.Hidden,
                DescriptionText = "Export to Spreadsheet",
                IsEnabled = _config.BaseFeaturesGuidanceSettings.ShowAllFeaturesGuidance
            });

            // Workflow Guidance -> Premium Features

            var premiumFeaturesOptionViewModels = new ObservableCollection<TreeViewNode>();

            // Without premium the whole toggle row is disabled. The switch itself is enabled only
            // when premium and the premium show-all flag are both true. Example: premium with
            // show-all off gives IsEnabled true and IsToggleEnabled false.
            var showAllPremiumFeaturesGuidanceOptionModel = new ShowAllPremiumFeaturesGuidanceOptionViewModel(_config)
            {
                NameVisibility = Visibility.Hidden,
                ToggleButtonVisibility = Visibility.Visible,
                CheckBoxVisibility = Visibility.Hidden,
                DescriptionTextVisibility = Visibility.Hidden,
                DescriptionSmallTextVisibility = Visibility.Hidden,
                SubHeaderTextVisibility = Visibility.Visible,
                SubHeaderText = "Show / Hide",
                IsEnabled = _isRevitPremium,
                IsToggleEnabled = _isRevitPremium && _config.PremiumFeaturesGuidanceSettings.ShowAllFeaturesGuidance
            };

            showAllPremiumFeaturesGuidanceOptionModel.ToggleChanged += HandlePremiumFeaturesGuidanceToggleChanged;

            premiumFeaturesOptionViewModels.Add(showAllPremiumFeaturesGuidanceOptionModel);

            // Each premium row is enabled only when premium and the group flag are both on, and
            // checked only when premium and its own flag are both on. Without premium, every row
            // therefore shows unchecked whatever the stored flag is.
            premiumFeaturesOptionViewModels.Add(
            new ShowScheduleEditorGuidanceOptionViewModel(_config)
            {
                NameVisibility = Visibility.Hidden,
                DescriptionText = "Schedule Editor",
                IsEnabled = _isRevitPremium && _config.PremiumFeaturesGuidanceSettings.ShowAllFeaturesGuidance,
                IsChecked = _isRevitPremium && _config.PremiumFeaturesGuidanceSettings.ShowScheduleEditorGuidance
            });
            premiumFeaturesOptionViewModels.Add(
            new ShowAdvancedRetrieveGuidanceOptionViewModel(_config)
            {
                NameVisibility = Visibility.Hidden,
                DescriptionText = "Advanced Retrieve",
                IsEnabled = _isRevitPremium && _config.PremiumFeaturesGuidanceSettings.ShowAllFeaturesGuidance,
                IsChecked = _isRevitPremium && _config.PremiumFeaturesGuidanceSettings.ShowAdvancedRetrieveGuidance
            });
            premiumFeaturesOptionViewModels.Add(
            new ShowFindAndReplaceGuidanceOptionViewModel(_config)
            {
                NameVisibility = Visibility.Hidden,
                DescriptionText = "Find & Replace",
                IsEnabled = _isRevitPremium && _config.PremiumFeaturesGuidanceSettings.ShowAllFeaturesGuidance,
                IsChecked = _isRevitPremium && _config.PremiumFeaturesGuidanceSettings.ShowFindAndReplaceGuidance
            });
            premiumFeaturesOptionViewModels.Add(
            new ShowSpellCheckGuidanceOptionViewModel(_config)
            {
                NameVisibility = Visibility.Hidden,
                DescriptionText = "Spell Check",
                IsEnabled = _isRevitPremium && _config.PremiumFeaturesGuidanceSettings.ShowAllFeaturesGuidance,
                IsChecked = _isRevitPremium && _config.PremiumFeaturesGuidanceSettings.ShowSpellCheckGuidance
            });

            // Workflow Guidance

            var workflowGuidanceOptionViewModels = new ObservableCollection<TreeViewNode>();

            var showWorkflowGuidanceOptionModel = 
                new ShowWorkflowGuidanceOptionViewModel(_config)
                {
                    NameVisibility = Visibility.Hidden,
                    CheckBoxVisibility = Visibility.Hidden,
                    DescriptionTextVisibility = Visibility.Hidden,
                    DescriptionSmallTextVisibility = Visibility.Visible,
                    DescriptionSmallText = "Guides are available to provide users additional introduction\nto the functionality and workflow of each Braledor feature.\nWhen enabled, a Lightbulb icon is available in each feature\nto display the Guide. Schedule Editor, has an overlaid\ninteractive guide."
                };

            workflowGuidanceOptionViewModels.Add(showWorkflowGuidanceOptionModel);

            // Workflow Guidance -> Base Features, Premium Features

            var workflowGuidanceOptionViewModel = new ObservableCollection<TreeViewNode>();

            // The overall guidance row comes first under Workflow Guidance, above the two feature
            // group nodes.
            workflowGuidanceOptionViewModel.Add(showWorkflowGuidanceOptionModel);
            workflowGuidanceOptionViewModel.Add(
                new SettingsManagerTreeViewNode
                {
                    Name = "Base Features",
                    TooltipText = "Base Features",
                    DataOptionsViewModels = baseFeaturesOptionViewModels,
                    IsExpanded = true
                });
            workflowGuidanceOptionViewModel.Add(
                new SettingsManagerTreeViewNode
                {
                    Name = "Premium Features",
                    TooltipText = "Premium Features",
                    DataOptionsViewModels = premiumFeaturesOptionViewModels,
                    IsExpanded = true
                });

            result.Add(new SettingsManagerTreeViewNode
            {
                Name = "Workflow Guidance",
                TooltipText = "Workflow Guidance",
                DataOptionsViewModels = workflowGuidanceOptionViewModel,
                IsExpanded = true
            });

            // Reminders

            var remindersOptionViewModels = new ObservableCollection<TreeViewNode>();

            // Only name and description are set for reminder rows, so name, description and
            // checkbox keep their default Visible state.
            remindersOptionViewModels.Add(new SyncToCentralOptionViewModel(_config)
            {
                Name = "Sync to Central",
                DescriptionText = "Show Sync to Central reminders?",
            });
            remindersOptionViewModels.Add(new ShowSurveyPromptOptionViewModel(_config)
            {
                Name = "Survey",
                DescriptionText = "Show Survey reminders?",
            });
            remindersOptionViewModels.Add(new ShowDataExchangeViewOptionViewModel(_config)
            {
                Name = "Data Exchange",
                DescriptionText = "Show Methods of Data Exchange reminders?",
            });
            remindersOptionViewModels.Add(new ShowSharedParameterPromptOptionViewModel(_config)
            {
                Name = "Shared Parameters",
                DescriptionText = "Show Shared Parameters reminder during the\nRetrieve process",
            });

            result.Add(new SettingsManagerTreeViewNode
            {
                Name = "Reminders",
                DataOptionsViewModels = remindersOptionViewModels,
                IsExpanded = true
            });

            // Temporary Files

            var temporaryFilesOptionViewModels = new ObservableCollection<TreeViewNode>();

            // Sums the length of every file under the user data folder, subfolders included. An
            // empty folder yields 0, which FormatBytes shows as 0B.
            var di = new DirectoryInfo(RegistryService.UserDataFolderPath);
            var folderSizeInBytes = di.EnumerateFiles("*", SearchOption.AllDirectories).Sum(fi => fi.Length);
            var folderSizeOptionModel = new SettingsManagerOptionViewModel
            {
                Name = "Folder Size",
                Text = FormatBytes(folderSizeInBytes),
                DescriptionText = "Folder content size:",
                DeleteButtonVisibility = Visibility.Hidden,
                ButtonVisibility = Visibility.Hidden,
                CheckBoxVisibility = Visibility.Hidden,
                TextVisibility = Visibility.Visible
            };

            // When the clear-cache command raises FilesDeleted, the same DirectoryInfo is
            // enumerated again and the size row's Text is replaced. That setter raises
            // PropertyChanged, so the displayed size refreshes.
            var clearCacheCommand = new Commands.ClearCacheCommand();
            clearCacheCommand.FilesDeleted += (sender, args) =>
            {
                folderSizeOptionModel.Text = FormatBytes(di.EnumerateFiles("*", SearchOption.AllDirectories).Sum(fi => fi.Length));
            };

            // This row shows the delete button rather than the general button. Its ButtonCommand
            // is the clear-cache command wired above.
            temporaryFilesOptionViewModels.Add(new SettingsManagerOptionViewModel
            {
                Name = "Clear Temporary Files",
                DescriptionText = "Delete temporary files",
                SubDescriptionText = "Required files will remain",
                SubDescriptionTextVisibility = Visibility.Visible,
                DeleteButtonVisibility = Visibility.Visible,
                CheckBoxVisibility = Visibility.Hidden,
                ButtonVisibility = Visibility.Hidden,
                ButtonText = "DELETE",
                ButtonCommand = clearCacheCommand
            });
            // Added after the delete row, so the size is listed beneath it.
            temporaryFilesOptionViewModels.Add(folderSizeOptionModel);

            result.Add(new SettingsManagerTreeViewNode
            {
                Name = "Temporary Files",
                TooltipText = "Temporary Files",
                DataOptionsViewModels = temporaryFilesOptionViewModels,
                IsExpanded = false
            });

            // Active Braledor Data

            var activeBraledorDataViewModels = new ObservableCollection<TreeViewNode>();

            // Each clear row gets its own command instance built with the shared Revit event
            // handler; none of these rows receives _config.
            activeBraledorDataViewModels.Add(
                new SettingsManagerOptionViewModel
                {
                    Name = "Clear All",
                    CheckBoxVisibility = Visibility.Hidden,
                    ButtonVisibility = Visibility.Visible,
                    ButtonText = "  APPLY  ",
                    ButtonCommand = new ClearAllSettingsCommand(_revitEventHandler),
                    DescriptionText = "Clear ALL active Braledor settings",
                });
            activeBraledorDataViewModels.Add(
                new SettingsManagerOptionViewModel
                {
                    Name = "Send & Retrieve Data",
                    CheckBoxVisibility = Visibility.Hidden,
                    ButtonVisibility = Visibility.Visible,
                    ButtonText = "  APPLY  ",
                    ButtonCommand = new ClearSendRetrieveSettingsCommand(_revitEventHandler),
                    DescriptionText = "Clear Send & Retrieve settings",
                });
            activeBraledorDataViewModels.Add(
                new SettingsManagerOptionViewModel
                {
                    Name = "RDR Rule Data",
                    CheckBoxVisibility = Visibility.Hidden,
                    ButtonVisibility = Visibility.Visible,
                    ButtonText = "  APPLY  ",
                    ButtonCommand = new ClearRDRRuleSettingsCommand(_revitEventHandler),
                    DescriptionText = "Clear active rule settings",
                });

            // Starts collapsed, and it is the only category here that sets PlaceholderVisibility
            // to Visible.
            result.Add(new SettingsManagerTreeViewNode
            {
                Name = "Active Braledor Data",
                TooltipText = "Active Braledor Data",
                DataOptionsViewModels = activeBraledorDataViewModels,
                IsExpanded = false,
                PlaceholderVisibility = Visibility.Visible
            });

            return result;
        }

        /// <summary>
        /// Writes the model in two places. A delegate handed to _revitEventHandler.RaiseAsync saves
        /// _config against the active document of the app the handler supplies. The guidance flags
        /// are then written into GuideTourSettings.Default directly.
        /// </summary>
        private void Save()
        {
            LoggerService.LogInfo("SETTINGS: Saving the settings config.");

            _revitEventHandler.RaiseAsync(app =>
            {
                SettingsManager.Save(
                    _config,
                    app.ActiveUIDocument.Document,
                    null);
            });

            GuideTourSettings.Default.SettingsManagerIsShowGuideTourAllViews = _config.ShowAllWorkflowGuidance;

            SaveBaseFeaturesGuidanceSettings(_config.BaseFeaturesGuidanceSettings, _config.ShowAllWorkflowGuidance);
            SavePremiunGuidanceSettings(_config.PremiumFeaturesGuidanceSettings, _config.ShowAllWorkflowGuidance);
        }

        /// <summary>
        /// The group flag is stored as is, but each per-view flag is ANDed with the overall
        /// guidance switch. Example: with overall off and ShowSendGuidance true,
        /// IsShowGuideTourOnSendView becomes false. Because GetBaseFeaturesGuidanceSettings reads
        /// these same keys, the next window opens with Send unchecked.
        /// </summary>
        private void SaveBaseFeaturesGuidanceSettings(BaseFeaturesGuidanceConfigModel baseFeaturesGuidanceSettings, bool isShowAllGuidance)
        {
            GuideTourSettings.Default.SettingsManagerIsShowGuideTourOnBaseFeaturesViews = baseFeaturesGuidanceSettings.ShowAllFeaturesGuidance;
            GuideTourSettings.Default.IsShowGuideTourOnSendView = isShowAllGuidance && baseFeaturesGuidanceSettings.ShowSendGuidance;
            GuideTourSettings.Default.IsShowGuideTourOnRetrieveView = isShowAllGuidance && baseFeaturesGuidanceSettings.ShowRetrieveGuidance;
            GuideTourSettings.Default.IsShowGuideTourOnRDRView = isShowAllGuidance && baseFeaturesGuidanceSettings.ShowRdrGuidance;
            GuideTourSettings.Default.IsShowGuideTourOnExportScheduleView = isShowAllGuidance && baseFeaturesGuidanceSettings.ShowExportGuidance;
        }

        /// <summary>
        /// Same pattern as the base features save, applied to the four premium views: the group
        /// flag is stored as is and each view flag is ANDed with the overall switch.
        /// </summary>
        private void SavePremiunGuidanceSettings(PremiumFeaturesGuidanceConfigModel premiumFeaturesGuidanceSettings, bool isShowAllGuidance)
        {
            GuideTourSettings.Default.SettingsManagerIsShowGuideTourOnPremiumFeaturesViews = premiumFeaturesGuidanceSettings.ShowAllFeaturesGuidance;
            GuideTourSettings.Default.IsShowGuideTourOnSchedulEditorView = isShowAllGuidance && premiumFeaturesGuidanceSettings.ShowScheduleEditorGuidance;
            GuideTourSettings.Default.IsShowGuideTourOnAdvancedRetrieveView = isShowAllGuidance && premiumFeaturesGuidanceSettings.ShowAdvancedRetrieveGuidance;
            GuideTourSettings.Default.IsShowGuideTourOnFindAndReplaceView = isShowAllGuidance && premiumFeaturesGuidanceSettings.ShowFindAndReplaceGuidance;
            GuideTourSettings.Default.IsShowGuideTourOnSpellCheckView = isShowAllGuidance && premiumFeaturesGuidanceSettings.ShowSpellCheckGuidance;
        }

        /// <summary>
        /// Reads into a new model the keys that SaveBaseFeaturesGuidanceSettings writes, so after a
        /// save a load returns the ANDed values rather than the raw row states.
        /// </summary>
        private BaseFeaturesGuidanceConfigModel GetBaseFeaturesGuidanceSettings()
        {
            return new BaseFeaturesGuidanceConfigModel
            {
                ShowAllFeaturesGuidance = GuideTourSettings.Default.SettingsManagerIsShowGuideTourOnBaseFeaturesViews,
                ShowSendGuidance = GuideTourSettings.Default.IsShowGuideTourOnSendView,
                ShowRetrieveGuidance = GuideTourSettings.Default.IsShowGuideTourOnRetrieveView,
                ShowRdrGuidance = GuideTourSettings.Default.IsShowGuideTourOnRDRView,
                ShowExportGuidance = GuideTourSettings.Default.IsShowGuideTourOnExportScheduleView
            };
        }

        private PremiumFeaturesGuidanceConfigModel GetPremiumFeaturesGuidanceSettings()
        {
            return new PremiumFeaturesGuidanceConfigModel
            {
                ShowAllFeaturesGuidance = GuideTourSettings.Default.SettingsManagerIsShowGuideTourOnPremiumFeaturesViews,
                ShowScheduleEditorGuidance = GuideTourSettings.Default.IsShowGuideTourOnSchedulEditorView,
                ShowAdvancedRetrieveGuidance = GuideTourSettings.Default.IsShowGuideTourOnAdvancedRetrieveView,
                ShowFindAndReplaceGuidance = GuideTourSettings.Default.IsShowGuideTourOnFindAndReplaceView,
                ShowSpellCheckGuidance = GuideTourSettings.Default.IsShowGuideTourOnSpellCheckView
            };
        }

        /// <summary>
        /// Locates the base features node through the exact names given in CreateNodes. Every row
        /// except the switch itself is then enabled and checked, or disabled and unchecked, to
        /// follow the new toggle state.
        /// </summary>
        private void HandleBaseFeaturesGuidanceToggleChanged(bool isChecked)
        {
            var workflowGuidanceNode = SettingsNodes.FirstOrDefault(s => s.Name == "Workflow Guidance");
            var baseFeaturesNode = workflowGuidanceNode?.DataOptionsViewModels.FirstOrDefault(s => s is SettingsManagerTreeViewNode && ((SettingsManagerTreeViewNode)s).Name == "Base Features");

            foreach (var option in ((SettingsManagerTreeViewNode)baseFeaturesNode).DataOptionsViewModels)
            {
                // Skips SettingsOptionWithToggleViewModel rows so the switch does not reset
                // itself; every other row is cast to SettingsManagerOptionViewModel.
                if (option is not SettingsOptionWithToggleViewModel)
                {
                    ((SettingsManagerOptionViewModel)option).IsEnabled = isChecked;
                    ((SettingsManagerOptionViewModel)option).IsChecked = isChecked;
                }
            }
        }

        /// <summary>
        /// Mirror of the base handler for the premium group. It applies isChecked without
        /// consulting _isRevitPremium; the premium gate is the IsToggleEnabled value set in
        /// CreateNodes.
        /// </summary>
        private void HandlePremiumFeaturesGuidanceToggleChanged(bool isChecked)
        {
            var workflowGuidanceNode = SettingsNodes.FirstOrDefault(s => s.Name == "Workflow Guidance");
            var premiumFeaturesNode = workflowGuidanceNode?.DataOptionsViewModels.FirstOrDefault(s => s is SettingsManagerTreeViewNode && ((SettingsManagerTreeViewNode)s).Name == "Premium Features");

            foreach (var option in ((SettingsManagerTreeViewNode)premiumFeaturesNode).DataOptionsViewModels)
            {
                if (option is not SettingsOptionWithToggleViewModel)
                {
                    ((SettingsManagerOptionViewModel)option).IsEnabled = isChecked;
                    ((SettingsManagerOptionViewModel)option).IsChecked = isChecked;
                }
            }
        }

        /// <summary>
        /// Divides by 1024 while the value is at least 1024, stepping up one unit each time, and
        /// prints at most one decimal. Example: 1536 enters the loop once, giving 1.5 and unit
        /// index 1, so 1.5KB. 500 skips the loop and prints 500B. 1048576 loops twice to 1.0,
        /// printed as 1MB.
        /// </summary>
        private static string FormatBytes(long bytes)
        {
            string[] Prefix = { "B", "KB", "MB", "GB", "TB" };
            int i;
            double dblSByte = bytes;
            // bytes is integer-divided at each step, while dblSByte keeps the fractional result of
            // the last division for display.
            for (i = 0; i < Prefix.Length && bytes >= 1024; i++, bytes /= 1024)
            {
                dblSByte = bytes / 1024.0;
            }

            return $"{dblSByte:0.#}{Prefix[i]}";

        }
    }
}
