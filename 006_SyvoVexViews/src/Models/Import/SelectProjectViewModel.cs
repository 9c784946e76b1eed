/*
 * Drives the project-selection step of the retrieve flow: it loads the user's projects on a
 * BackgroundWorker, writes them to a cache, and shows them filtered by a case-insensitive name
 * query. When loading completes it preselects a project, first the one whose id is already in the
 * config, then the one last saved in the Revit document, and finally a placeholder built from that
 * saved record. The selection is stored in the shared RetrieveConfig, and every change runs the
 * callback supplied by the owner. Commands open warning and help dialogs, compose an
 * access-request email and save the choice back into the document.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using Autodesk.Revit.DB;
using SyvoVex.Services.Abstract;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Common;
using SyvoVex.Views.Import;
using SyvoVex.Models;
using SyvoVex.Services.Common;
using SyvoVex.Services.Exceptions;
using SyvoVex.Services;
using System.Collections.ObjectModel;
using SyvoVex.Views.Import.Children.SelectProjectWarnings;
using System.Linq;
using SyvoVex.Views.Import.Children;
using SyvoVex.Services.Cache;
using SyvoVex.Views.Models.Export;
using SyvoVex.Views.Export.Children;
using System.Collections.Generic;

namespace SyvoVex.Views.Models.Import
{
    /// <summary>
    /// IViewModel first screen in Braledor retrieve flow
    /// </summary>
    internal class SelectProjectViewModel : IRetrieveStepViewModel
    {
        #region Properties

        /// <summary>
        /// Configuration of the retrieve flow.
        /// </summary>
        public RetrieveConfig Config => _config;

        /// <summary>
        /// List of projects retrieved from Braledor and filtered by <see cref="Filter"/>
        /// </summary>
        public ObservableCollection<ProjectModel> Projects { get => _projects; set { _projects = value; OnPropertyChanged(nameof(Projects)); } }

        /// <summary>
        /// List of projects as returned from Braledor
        /// </summary>
        public ObservableCollection<ProjectModel> AllProjects { get => _allProjects; set { _allProjects = value; _projects = value == null || string.IsNullOrEmpty(_filter) ? value : new ObservableCollection<ProjectModel>(value.Where(p => p.Name.ToLower().Contains(_filter.ToLower()))); OnPropertyChanged(nameof(AllProjects)); OnPropertyChanged(nameof(Projects)); } }
        /// <summary>
        /// Reads and writes through to Config.Project, so the selection lives in the shared config
        /// rather than in this view model; every set, including null, raises the change notice,
        /// runs the owner's callback and logs the name.
        /// </summary>
        public ProjectModel CurrentProject
        {
            get => Config.Project;
            set
            {
                Config.Project = value;
                OnPropertyChanged(nameof(CurrentProject));
                _projectChangedCallback();
                LoggerService.LogInfo("RETRIEVE: Selected Project: " + CurrentProject?.Name);
            }
        }

        /// <summary>
        /// Indicates the visibility of warning message: 'Request failed or retriving projects taking too long'.
        /// 'collapsed' if request to Braledor was successfull in the defined timeout
        /// 'visible' if request to Braledor is failed or taking too lomg
        /// </summary>
        public Visibility LastProjectsRequestFailedVisibility { get; set; }

        /// <summary>
        /// Indicates the visibility of warning message: 'No points of interest connected to this project.'.
        /// 'visible' if request to Braledor has been finished with empty result
        /// </summary>
        public Visibility LastProjectsRequestEmptyVisibility { get; set; }

        /// <summary>
        /// Query string to filter projects to be displayed on left list
        /// </summary>
        public string Filter
        {
            get => _filter;
            set
            {
                _filter = value;
                // Matching lowers both sides, so it ignores case: with filter "ab", a project
                // named "Abc" is kept and one named "Xyz" is dropped.
                string filterLowerValue = _filter.ToLower();
                // Before the first load finishes _allProjects is null, so only the text is stored;
                // the AllProjects setter applies it once the list arrives.
                if (_allProjects != null)
                    _projects = new ObservableCollection<ProjectModel>(_allProjects.Where(p => p.Name.ToLower().Contains(filterLowerValue)));
                OnPropertyChanged(nameof(Filter));
                OnPropertyChanged(nameof(Projects));
            }
        }

        #endregion

        #region IRetrieveStepViewModel properties

        /// <summary>
        /// IRetrieveStepViewModel.CanNext property implementation. 'false' if <see cref="CurrentProject"/> is set to null.
        /// </summary>
        public bool CanNext => CurrentProject != null && CurrentProject.IsCollaborator;
        /// <summary>
        /// This is the first step, so going back is disabled and only Next, Cancel and the
        /// preferences check box are shown.
        /// </summary>
        public bool CanPrevious => false;
        public bool SkipStep => false;
        public Visibility NextVisibility => Visibility.Visible;
        public Visibility PreviousVisibility => Visibility.Collapsed;
        public Visibility CancelVisibility => Visibility.Visible;
        public Visibility SkipVisibility => Visibility.Collapsed;
        public Visibility ReportVisibility => Visibility.Collapsed;
        public Visibility CloseVisibility => Visibility.Collapsed;
        public Visibility UserPreferencesCheckBoxVisibility => Visibility.Visible;
        /// <summary>
        /// Page title
        /// </summary>
        public string Title => "Select a Project";
        /// <summary>
        /// Page text description
        /// </summary>
        public string Description => "Select the Braledor project that you intend to pull Braledor data from: ";
        public Visibility RetrieveVisibility => Visibility.Collapsed;

        #endregion

        #region Fields

        private Document _document;
        /// <summary>
        /// Project record saved in the document; read at construction, used as a fallback selection
        /// and as the source of the owner email, and reloaded after each save.
        /// </summary>
        private LastProjectPersistance _lastProject;
        private RetrieveConfig _config;
        private readonly IBraledorService _braledorService;
        private readonly IBraledorProjectsCache _braledorProjectsCache;
        private Window _mainWindow;
        private ObservableCollection<ProjectModel> _projects;
        private ObservableCollection<ProjectModel> _allProjects;
        private string _filter;
        private readonly Action _projectChangedCallback;
        private const int daysBeforeDataIsOutOfDate = 14;

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Setup StepViewModel
        /// </summary>
        public SelectProjectViewModel(RetrieveConfig config, Document document, IBraledorService braledorService, Window mainWindow, IBraledorProjectsCache braledorProjectsCache, Action projectChangedCallback)
        {
            _document = document;
            _config = config;
            _braledorService = braledorService;
            _braledorProjectsCache = braledorProjectsCache;
            _projectChangedCallback = projectChangedCallback;
            _mainWindow = mainWindow;

            // The saved project must be loaded before the fetch starts, because the completion
            // handler of GetProjectsInBackground reads _lastProject to choose a fallback
            // selection.
            _lastProject = LastProjectPersistanceSchema.Load(_document);
            // Loading starts at once, and the constructor returns before the projects arrive.
            GetProjectsInBackground();
        }

        #region Commands

        /// <summary>
        /// Clears selection enabled only if <see cref="CurrentProject"/> is not null and <see cref="Projects"/> list count is more than zero.
        /// </summary>
        public ICommand ClearAllCommand =>
            new Command((o) =>
            {
                // Clearing goes through the setter, so null is also written into the config and
                // the project-changed callback runs; the command is enabled only while a project
                // is selected and the filtered list is non-empty.
                CurrentProject = null;
                OnPropertyChanged(nameof(CurrentProject));
            }, o => CurrentProject != null && Projects.Count > 0);

        /// <summary>
        /// Retrieves Project list from Braledor. Update <see cref="AllProjects"/> and <see cref="Projects"/> properties.
        /// </summary>
        public ICommand RefreshCommand =>
            new Command(args =>
            {
                // Runs the full load again; on completion CurrentProject is set anew to the entry
                // of the fresh list whose id equals the config's ProjectId.
                GetProjectsInBackground();

            }, null);

        private bool IsDataReady(long projId)
        {
            return _braledorService.GetRevitRetrievalFiles(projectId: projId).Any();
        }

        /// <summary>
        /// Both warning flags are reset and announced before the worker starts, so warnings from an
        /// earlier load disappear while the new one runs; DoWork makes the service call, and
        /// BackgroundWorker raises RunWorkerCompleted on the starting thread when that thread has a
        /// synchronization context, as the WPF UI thread does.
        /// </summary>
        public void GetProjectsInBackground()
        {
            LoggerService.LogInfo("Loading projects in background started");
            LastProjectsRequestFailedVisibility = Visibility.Collapsed;
            LastProjectsRequestEmptyVisibility = Visibility.Collapsed;
            OnPropertyChanged(nameof(LastProjectsRequestFailedVisibility));
            OnPropertyChanged(nameof(LastProjectsRequestEmptyVisibility));
            // Created here and replaced inside DoWork; the completion handler reads this captured
            // variable. If DoWork throws anything other than the caught request exception, the
            // variable is never replaced and an empty list is shown.
            var ovtProjectList = new ObservableCollection<ProjectModel>();
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (o, e) =>
            {
                List<ProjectModel> lastProjects = new List<ProjectModel>();

                try
                {
                    lastProjects = _braledorService.GetProjects();
                    // An empty result is not treated as a failure: it only sets the empty-result
                    // flag and is still written to the cache.
                    if (!lastProjects.Any())
                    {
                        LastProjectsRequestEmptyVisibility = Visibility.Visible;
                        LoggerService.LogInfo("GetProjects result is empty.");
                    }

                    // The cache is updated under the service's current user id.
                    _braledorProjectsCache.UpdateProjects(lastProjects, _braledorService.UserId);
                }
                catch (BraledorServiceRequestFailedException ex)
                {
                    LoggerService.LogException(ex);

                    LastProjectsRequestFailedVisibility = Visibility.Visible;

                    // On a failed request the cache is emptied and lastProjects keeps its initial
                    // empty list, so an empty list is shown together with the failure warning.
                    _braledorProjectsCache.Clean();
                }

                ovtProjectList = new ObservableCollection<ProjectModel>(lastProjects);
            };
            bw.RunWorkerCompleted += (o, e) =>
            {
                LoggerService.LogInfo("Displaying projects list to user");
                // e.Error is set only when DoWork throws an exception the catch above does not
                // handle; here it just raises the failure flag.
                if (e.Error != null)
                    LastProjectsRequestFailedVisibility = Visibility.Visible;
                // Assigning through AllProjects applies the current filter text to the new list
                // and notifies both AllProjects and Projects.
                AllProjects = ovtProjectList;
                // Selection priority: first the listed project whose id matches the config, then
                // the one saved in the document.
                var currentProject = AllProjects.FirstOrDefault(p => p.Id == _config.ProjectId);
                // LastProjectPersistance.Empty marks a document with no saved project, and then no
                // fallback is tried.
                if (currentProject == null && _lastProject != LastProjectPersistance.Empty)
                {
                    currentProject = AllProjects.FirstOrDefault(p => p.Id == _lastProject.ProjectId);
                    if (currentProject == null)
                    {
                        // When the saved project is missing from the list, for example saved id 42
                        // with no id 42 returned, a placeholder is built from the saved record
                        // with IsCollaborator false, so CanNext stays false for it.
                        currentProject = new ProjectModel
                        {
                            Id = _lastProject.ProjectId,
                            Name = _lastProject.ProjectName,
                            IsCollaborator = false,
                            ShowProjectWarning = false,
                            ContactEmail = _lastProject.ProjectOwnerEmail
                        };
                    }
                }
                // Preselection happens only when loading did not fail; after a failure nothing is
                // selected and the config is left as it was.
                if (currentProject != null && LastProjectsRequestFailedVisibility == Visibility.Collapsed)
                {
                    // ProjectId is written before CurrentProject, so both refer to the same
                    // project by the time the callback runs.
                    _config.ProjectId = currentProject.Id;
                    // The chosen project is moved to the top of AllProjects; with an empty filter
                    // Projects is that same collection and shows the move at once, while with a
                    // filter Projects is a separate copy.
                    AllProjects.Remove(currentProject);
                    AllProjects.Insert(0, currentProject);
                    CurrentProject = currentProject;
                    LoggerService.LogInfo($"Current project: {CurrentProject.Id}, IsCollaborator: {CurrentProject.IsCollaborator}");
                    LoggerService.LogInfo($"NotACollaboratorCommand is not null:{NotACollaboratorCommand!=null}");
                }
                // The flags are announced only now, after the list is in place, although DoWork
                // may have set them earlier.
                OnPropertyChanged(nameof(LastProjectsRequestFailedVisibility));
                OnPropertyChanged(nameof(LastProjectsRequestEmptyVisibility));
            };
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Opens <see cref="ViewMoreWindow"/> window with additional information about available warnings.
        /// </summary>
        public ICommand ViewMoreCommand =>
            new Command((o) =>
            {
                // The command parameter must be the owner Window; the message text is fixed.
                ShowViewMore((Window)o, new ViewMoreViewModel($"The Retrieve process can only be used to populate data within the currently active model." + Environment.NewLine + Environment.NewLine + "Data cannot be pushed into a Linked Model while Retrieving data."));
            }, null);

        /// <summary>
        /// <para>Opens <see cref="ZenvatroMessageWindow"/> window with additional information about available warnings.
        /// Command called by clicking on warning icon near the project name.</para>
        /// Possible warnings:
        /// <list type="bullet">
        ///		<item>User is not a collaborator of the project</item>
        ///		<item>Project has no data ready</item>
        /// </list>
        /// </summary>
        public ICommand ViewWarningCommand =>
            new Command((o) =>
            {
                // The parameter must be the clicked ListBoxItem; its DataContext supplies the
                // project, and Window.GetWindow finds the window that owns the dialog. If the
                // DataContext is not a ProjectModel, projectModel is null and no dialog opens.
                var selectListBoxItem = o as System.Windows.Controls.ListBoxItem;
                var projectModel = selectListBoxItem.DataContext as ProjectModel;

                ShowAvailableWarnings(projectModel, Window.GetWindow(selectListBoxItem));
            }, null);

        /// <summary>
        /// <para>Opens <see cref="ZenvatroMessageWindow"/> window with additional information about available warnings.
        /// Command called by clicking on 'How do I get added' link that appears with message 'You are not a collaborator on this project.'.</para>
        /// </summary>
        public void ShowAvailableWarnings(Window mainWindow = null)
        {
            // Uses the current selection, so with no project selected nothing is shown; a null
            // window is passed on to ShowDialog as is.
            ShowAvailableWarnings(CurrentProject, mainWindow);
        }

        /// <summary>
        /// <para>Opens <see cref="ZenvatroMessageWindow"/> window with additional information about available warnings.
        /// Possible warnings:
        /// <list type="bullet">
        ///		<item>User is not a collaborator of the project</item>
        ///		<item>Project has no data ready</item>
        /// </list>
        /// </para>
        /// </summary>
        public void ShowAvailableWarnings(ProjectModel project, Window mainWindow)
        {
            if (project == null)
                return;

            // The dialog built here has a single CLOSE button wired to the message view model's
            // own close command.
            var messageViewModel = new ZenvatroMessageWindowViewModel();
            messageViewModel.RightButtonText = "CLOSE";
            messageViewModel.RightButtonCommand = messageViewModel.CloseCommand;

            bool mailCollabFeatureEnabled = false;

            if(!project.IsCollaborator && mailCollabFeatureEnabled)
            {
                messageViewModel.Header = "Not a Collaborator";
                messageViewModel.Content = new LearnMoreMessageControl
                {
                    Text = "You are not a collaborator on this\nproject.",
                    LearnMoreCommand = new Command(obj =>
                    {
                        ShowViewMore((Window)obj, new ViewMoreViewModel($"You are not currently listed as a collaborator on the project selected." + Environment.NewLine + Environment.NewLine + "You can place a request to be added as a collaborator to this Braledor project in order to continue to use the Braledor4Revit add-in." + Environment.NewLine + Environment.NewLine + "A current team member or your Hardware Consultant can add you as a collaborator."));
                    }, null)
                };
            }
            else if(!project.IsDataReady)
            {                
                // Shown when the project reports no data ready; if no case applies, the dialog
                // opens with only the CLOSE button.
                messageViewModel.Header = "No Data Available";
                messageViewModel.Content = new NotReadyYetControl();
            }

            ZenvatroMessageWindow.ShowDialog(messageViewModel, mainWindow);
        }

        /// <summary>
        /// <para>Opens <see cref="ZenvatroMessageWindow"/> window with additional information.
        /// Command called by clicking on 'Request here' link that appears with message 'You do not have access to some points of interest on this project' in <see cref="SelectHardwareSetViewModel"/> class.</para>
        /// </summary>
        public ICommand NotACollaboratorCommand => new Command(o =>
        {
            // Works from the saved project record, not from CurrentProject; with no saved owner
            // email, only an explanatory message with CLOSE is shown and the command returns.
            if (string.IsNullOrEmpty(_lastProject.ProjectOwnerEmail))
            {
                var learnMoreMessageViewModel = new ZenvatroMessageWindowViewModel
                {
                    Message = "You are not currently listed as a\ncollaborator for the Braledor project\nselected." + Environment.NewLine + Environment.NewLine + "You can place a request to be added\nas a collaborator to this Braledor\nproject in order to continue to use the\nBraledor4Revit addin." + Environment.NewLine + Environment.NewLine + "A current team member or your\nHardware Consultant can add you as a\ncollaborator.",
                    RightButtonText = "CLOSE"
                };
                learnMoreMessageViewModel.RightButtonCommand = learnMoreMessageViewModel.CloseCommand;
                learnMoreMessageViewModel.Header = "Not a Collaborator";
                ZenvatroMessageWindow.ShowDialog(learnMoreMessageViewModel, _mainWindow);

                return;
            }

            var requestAccessMessageViewModel = new ZenvatroMessageWindowViewModel
            {
                RightButtonText = "REQUEST",
                RightButtonCommand = new Command(obj =>
                {
                    // The mailto link is addressed to the saved owner and its body lists the saved
                    // project's name and id; the fixed text is already percent-encoded (%20 for
                    // spaces, %0A for line breaks), and the name is escaped with
                    // Uri.EscapeDataString, with a null name becoming empty.
                    ProcessHelper.StartProcess($"mailto:{_lastProject.ProjectOwnerEmail}?body=Braledor%20Project%20Name:%20{Uri.EscapeDataString(_lastProject.ProjectName ?? string.Empty)}%0ABraledor%20Project%20ID:%20{_lastProject.ProjectId}%0A%0APlease%20add%20me%20as%20a%20Collaborator%20to%20the%20Braledor%20project%20listed%20above.%0A");
                }, null),
            };

            // CLOSE moves to the left button so that REQUEST can take the right one.
            requestAccessMessageViewModel.LeftButtonText = "CLOSE";
            requestAccessMessageViewModel.LeftButtonCommand = requestAccessMessageViewModel.CloseCommand;
            requestAccessMessageViewModel.Header = "Not a Collaborator";

            requestAccessMessageViewModel.Content = new LearnMoreExternalMessageControl
            {
                Text = "You are not a collaborator on this\nproject.",
                ExternalHyperlink = "https://support.example/hc/en-us/articles/4415521988116-Braledor-for-Revit-Message-Not-a-Collaborator",
            };
            
            // Both dialogs of this command are owned by the window given to the constructor, not
            // by the command parameter.
            ZenvatroMessageWindow.ShowDialog(requestAccessMessageViewModel, _mainWindow);
        }, null);

        public ICommand SaveSelectionCommand =>
            new Command(o =>
            {
                // Saving resets the config's Models and DropboxFile to null, so they no longer
                // hold values from before this save.
                _config.Models = null;
                _config.DropboxFile = null;
                // With no project selected, ProjectId becomes 0.
                _config.ProjectId = _config.Project?.Id ?? 0;
                var projectOwnerEmail = _config.Project?.ContactEmail ?? string.Empty;
                // The project's own ContactEmail is used unless it is the project already saved,
                // in which case the saved owner email is kept; for example, saving project 42
                // again keeps the email stored for 42.
                if (_config.Project?.Id == _lastProject.ProjectId)
                {
                    projectOwnerEmail = _lastProject.ProjectOwnerEmail;
                }

                // Config values go to the document through PersistanceService with a
                // BorrowedPreprocessor built from the window passed as the command parameter; the
                // last-project record is then saved separately with no preprocessor.
                PersistanceService.Save(_document, _config.ProjectId, projectOwnerEmail, _config.ScheduleIds, _config.HardwareSetParameterId, _config.DoNotShowIntroMessage, new BorrowedPreprocessor((Window)o));
                LastProjectPersistanceSchema.Save(document: _document, projectId: _config.Project.Id, projectName: _config.Project.Name, projectOwnerEmail: projectOwnerEmail, preprocessor: null);
                // Reloading keeps _lastProject in step with the document, so
                // NotACollaboratorCommand and the next save use the new record.
                _lastProject = LastProjectPersistanceSchema.Load(_document);
            }, null);

        #endregion

        /// <summary>
        /// Opens the window modally with the given owner and view model, and returns only when it
        /// is closed.
        /// </summary>
        internal static void ShowViewMore(Window mainWindow, ViewMoreViewModel viewModel)
        {
            new ViewMoreWindow() {
                Owner = mainWindow,
                DataContext = viewModel,
            }.ShowDialog();
        }
    }
}
