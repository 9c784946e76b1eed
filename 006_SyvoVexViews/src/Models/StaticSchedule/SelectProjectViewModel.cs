/*
 * Drives the wizard step where the user picks a project for the static schedule, with the choice
 * held in the shared StaticScheduleConfig so later steps can read it. The constructor asks the
 * Revit event handler to load the last saved project from the active document, and only once that
 * task finishes does it start a background load of the project list. When the worker completes,
 * the captured dispatcher replaces AllProjects, which also rebuilds the filtered Projects list. It
 * then picks a current project and moves it to the top. SaveSelectionCommand writes the choice
 * back into the document through the same event handler. Next is enabled only for a selected
 * project whose IsCollaborator flag is true.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.Metrics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SyvoVex.Models;
using SyvoVex.Models.StaticSchedule;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Classes;
using SyvoVex.Services.Exceptions;
using SyvoVex.Views.Common;
using SyvoVex.Views.Export.Children;
using SyvoVex.Views.ExternalEventProcessing;
using SyvoVex.Views.Import.Children;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Export;
using SyvoVex.Views.Models.Import;
using Environment = System.Environment;
using Command = SyvoVex.Views.Models.Common.Command;
using Task = System.Threading.Tasks.Task;
using System.Windows.Threading;
using SyvoVex.Services.Common;

namespace SyvoVex.Views.Models.StaticSchedule
{
    internal class SelectProjectViewModel : IStaticScheduleStepViewModel
    {
        /// <summary>
        /// Set inside the Revit call started by the constructor, and compared against
        /// LastProjectPersistance.Empty when the background load chooses a current project.
        /// </summary>
        LastProjectPersistance _lastProject;

        readonly StaticScheduleConfig _config;
        readonly IBraledorService _braledorService;
        readonly RevitEventHandler _revitEventHandler;

        private const int daysBeforeDataIsOutOfDate = 14;

        private ObservableCollection<ProjectModel> _projects;
        /// <summary>
        /// Full, unfiltered list; _projects is always derived from it by the current filter.
        /// </summary>
        private ObservableCollection<ProjectModel> _allProjects;

        private string _filter;
        /// <summary>
        /// Captured in the constructor so the worker's completion handler can update the bound
        /// collections on the thread that created this view model.
        /// </summary>
        private Dispatcher _dispatcher;

        public StaticScheduleConfig Config
        {
            get { return _config; }
        }

        public ObservableCollection<ProjectModel> Projects
        {
            get { return _projects; }
            set
            {
                _projects = value;
                OnPropertyChanged(nameof(Projects));
            }
        }
        public ObservableCollection<ProjectModel> AllProjects
        {
            get { return _allProjects; }
            set
            {
                _allProjects = value;
                // The field is set directly rather than through the Projects setter, and both
                // notifications are raised below. With _filter "door", a project named "Front
                // DOOR" is kept because names are lowercased before Contains.
                _projects = value == null || string.IsNullOrEmpty(_filter) ? value : new ObservableCollection<ProjectModel>(value.Where(p => p.Name.ToLower().Contains(_filter)));
                OnPropertyChanged(nameof(AllProjects));
                OnPropertyChanged(nameof(Projects));
            }
        }

        public ProjectModel CurrentProject
        {
            // There is no backing field: the selection lives in the shared config, so the other
            // steps see the same project.
            get { return Config.Project; }
            set
            {
                Config.Project = value;
                OnPropertyChanged(nameof(CurrentProject));
                LoggerService.LogInfo($"STATIC SCHEDULE: Selected Project: {CurrentProject?.Name}");
            }
        }

        public string Filter
        {
            get { return _filter; }
            set
            {
                // The filter is lowercased once here, which makes matching case-insensitive. The
                // list is rebuilt from _allProjects rather than _projects, so shortening the
                // filter brings back items that an earlier, longer filter removed.
                _filter = value.ToLower();
                if (_allProjects != null)
                    _projects = new ObservableCollection<ProjectModel>(_allProjects.Where(p => p.Name.ToLower().Contains(_filter)));
                OnPropertyChanged(nameof(Filter));
                OnPropertyChanged(nameof(Projects));
            }
        }

        /// <summary>
        /// These are plain auto-properties that do not raise a notification when set, so
        /// GetProjectsInBackground raises PropertyChanged for them explicitly.
        /// </summary>
        public Visibility LastProjectsRequestFailedVisibility { get; set; } = Visibility.Collapsed;
        public Visibility LastProjectsRequestEmptyVisibility { get; set; } = Visibility.Collapsed;

        public SelectProjectViewModel(StaticScheduleConfig config, IBraledorService braledorService, RevitEventHandler revitEventHandler)
        {
            _config = config;
            _braledorService = braledorService;

            //preload Lastproject
            _revitEventHandler = revitEventHandler;
            // The lambda runs in Revit's API context. The returned task is chained below so the
            // project list is requested only after the last project has been read.
            var laodModelTask = _revitEventHandler.RaiseAsync(application =>
            {
                _lastProject = LastProjectPersistanceSchema.Load(application.ActiveUIDocument.Document);
            });

            _dispatcher = Dispatcher.CurrentDispatcher;

            laodModelTask.ContinueWith(t =>
            {
                GetProjectsInBackground();
            });
        }

        /// <summary>
        /// Each read of the property builds a new Command. It can execute only while a project is
        /// selected and the filtered list is not empty.
        /// </summary>
        public ICommand ClearAllCommand => new Command(
                o =>
                {
                    CurrentProject = null;
                    OnPropertyChanged(nameof(CurrentProject));
                },
                o => CurrentProject != null && Projects.Count > 0);

        public ICommand RefreshCommand => new Command(
                    (args) =>
                    {
                        GetProjectsInBackground();

                    });

        private bool IsDataReady(long projId)
        {
            var exportFiles = _braledorService.GetRevitRetrievalFiles(projId);
            return exportFiles.Any();
        }

        /// <summary>
        /// Both message flags are cleared first, so a refresh hides the result of the previous
        /// request before the new one runs.
        /// </summary>
        public void GetProjectsInBackground()
        {
            LoggerService.LogInfo("Loading projects in background started");

            LastProjectsRequestFailedVisibility = Visibility.Collapsed;
            LastProjectsRequestEmptyVisibility = Visibility.Collapsed;
            OnPropertyChanged(nameof(LastProjectsRequestFailedVisibility));
            OnPropertyChanged(nameof(LastProjectsRequestEmptyVisibility));

            // Shared by both lambdas: DoWork replaces it with the fetched list and the completion
            // handler reads it. When the request fails it is built from the empty list, so the UI
            // receives an empty collection rather than null.
            ObservableCollection<ProjectModel> recivedProjectsFromBraledor = new ObservableCollection<ProjectModel>();

            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += (o, e) =>
            {
                LoggerService.LogInfo("Loading projects - background worker started");
                var projects = new List<ProjectModel>();
                try
                {
                    projects = _braledorService.GetProjects();
                    if (!projects.Any())
                    {
                        LastProjectsRequestEmptyVisibility = Visibility.Visible;
                        LoggerService.LogInfo("GetProjects getLastProjectTask is empty.");
                    }
                }
                catch (BraledorServiceRequestFailedException ex)
                {
                    LoggerService.LogException(ex);
                    LastProjectsRequestFailedVisibility = Visibility.Visible;
                }
                catch (Exception ex)
                {
                    LoggerService.LogException(ex);
                    throw ex;
                }

                recivedProjectsFromBraledor = new ObservableCollection<ProjectModel>(projects);

                LoggerService.LogInfo("Loading projects - background worker finished");
            };
            worker.RunWorkerCompleted += (o, e) =>
            {
                LoggerService.LogInfo("Displaying projects list to user");
                // e.Error is set only when DoWork threw. The failed flag then also blocks the
                // automatic selection below.
                if (e.Error != null)
                    LastProjectsRequestFailedVisibility = Visibility.Visible;
                _dispatcher?.Invoke(() =>
                {

                    AllProjects = recivedProjectsFromBraledor;
                    LoggerService.LogInfo($"recivedProjectsFromBraledor is null: {recivedProjectsFromBraledor == null}");

                    // Selection order: the project matching config ProjectId, then the last saved
                    // project if it is in the list, then a placeholder built from the saved data.
                    // Example: ProjectId 0 is not found and the saved ProjectId 42 is not in the
                    // list, so a placeholder with Id 42 and IsCollaborator false is created, which
                    // keeps CanNext false.
                    var currentProj = AllProjects.FirstOrDefault(p => p.Id == _config.ProjectId);
                    if (currentProj == null && _lastProject != LastProjectPersistance.Empty)
                    {
                        currentProj = AllProjects.FirstOrDefault(p => p.Id == _lastProject.ProjectId);
                        if (currentProj == null)
                        {
                            currentProj = new ProjectModel { Id = _lastProject.ProjectId, Name = _lastProject.ProjectName, ContactEmail = _lastProject.ProjectOwnerEmail, IsCollaborator = false, ShowProjectWarning = false };
                        }
                    }

                    // The chosen project is moved to index 0. For a placeholder, Remove finds
                    // nothing and Insert simply adds it, so it also appears first.
                    if (currentProj != null && LastProjectsRequestFailedVisibility == Visibility.Collapsed)
                    {
                        _config.ProjectId = currentProj.Id;
                        AllProjects.Remove(currentProj);

                        AllProjects.Insert(0, currentProj);
                        CurrentProject = currentProj;
                        LoggerService.LogInfo($"Current project: {CurrentProject.Id}, IsCollaborator: {CurrentProject.IsCollaborator}");
                        LoggerService.LogInfo($"NotACollaboratorCommand is not null:{NotACollaboratorCommand != null}");
                    }
                });

                LoggerService.LogInfo("RunWorkerCompleted: OnPropertyChanged");
                // These notifications are raised after the dispatcher call so the bindings pick up
                // flags set both in DoWork and in the error check above.
                OnPropertyChanged(nameof(LastProjectsRequestFailedVisibility));
                OnPropertyChanged(nameof(LastProjectsRequestEmptyVisibility));
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// The command parameter must be the owning Window, because it is cast directly.
        /// </summary>
        public ICommand ViewMoreCommand => new Command(o =>
        {
            string message = "The Retrieve process can only be used to populate data within the currently active model." + Environment.NewLine + Environment.NewLine + "Data cannot be pushed into a Linked Model while Retrieving data.";
            var mainwindow = (Window)o;

            ShowViewMore(mainwindow, new ViewMoreViewModel(message));
        });

        /// <summary>
        /// Shows one of two dialogs. Without a contact email it shows only an informational message
        /// with CLOSE. With an email it adds a REQUEST button that opens a mailto link to the
        /// contact, with the project name and id prefilled.
        /// </summary>
        public ICommand NotACollaboratorCommand => new Command(o =>
        {
            // Captured once, so the REQUEST callback uses the project that was selected when the
            // dialog opened.
            var project = CurrentProject;
            if (string.IsNullOrEmpty(project?.ContactEmail))
            {
                var noOwnerVM = new ZenvatroMessageWindowViewModel();

                noOwnerVM.Message = "You are not currently listed as a\ncollaborator for the Braledor project\nselected." + Environment.NewLine + Environment.NewLine +
                    "You can place a request to be added\nas a collaborator to this Braledor\nproject in order to continue to use the\nBraledor4Revit addin." + Environment.NewLine + Environment.NewLine +
                    "A current team member or your\nHardware Consultant can add you as a\ncollaborator.";
                noOwnerVM.RightButtonText = "CLOSE";
                noOwnerVM.RightButtonCommand = noOwnerVM.CloseCommand;
                noOwnerVM.Header = "Not a Collaborator";

                ZenvatroMessageWindow.ShowDialog(noOwnerVM, o as Window);
                return;
            }
            string notACollaboratorMessage = "You are not a collaborator on this\nproject.";
            var notAcollaboratorMessageVm = new ZenvatroMessageWindowViewModel()
            {
                RightButtonText = "REQUEST",
                RightButtonCommand = new Command(obj =>
                {
                    ProcessHelper.StartProcess($"mailto:{project.ContactEmail}?body=Braledor%20Project%20Name:%20{project.Name}%0ABraledor%20Project%20ID:%20{project.Id}%0A%0APlease%20add%20me%20as%20a%20Collaborator%20to%20the%20Braledor%20project%20listed%20above.%0A");
                }),
                LeftButtonText = "CLOSE"
            };
            notAcollaboratorMessageVm.LeftButtonCommand = notAcollaboratorMessageVm.CloseCommand;
            notAcollaboratorMessageVm.Header = "Not a Collaborator";
            notAcollaboratorMessageVm.Content = new LearnMoreExternalMessageControl()
            {
                Text = notACollaboratorMessage,
                ExternalHyperlink = "https://support.vendor.example/hc/en-us/articles/4415521988116-Braledor-for-Revit-Message-Not-a-Collaborator",
            };
            ZenvatroMessageWindow.ShowDialog(notAcollaboratorMessageVm, o as Window);
        });

        /// <summary>
        /// Copies the selected project's id into the config, using 0 when nothing is selected.
        /// Inside the Revit context it then writes both the main persistence record and the
        /// last-project record that the constructor loads next time. Any failure there is only
        /// logged, and the continuation logs completion either way.
        /// </summary>
        public ICommand SaveSelectionCommand => new Command(
            o =>
            {
                _config.ProjectId = _config.Project?.Id ?? 0;
                string userName = _config.Project?.ContactEmail ?? string.Empty;
                _revitEventHandler.RaiseAsync(application =>
                {
                    try
                    {
                        PersistanceService.Save(
                            application.ActiveUIDocument.Document, _config.ProjectId, userName, scheduleIds: null, hardwareSetParameterId: null, doNotShowIntroMessage: true,
                            new BorrowedPreprocessor(o as Window));

                        LastProjectPersistanceSchema.Save(application.ActiveUIDocument.Document, _config.Project.Id, _config.Project.Name, userName, null);
                    }
                    catch (Exception e)
                    {
                        LoggerService.LogInfo($"STATIC SCHEDULE: saving persistance storages error: {e.Message}");
                    }
                }).ContinueWith(t =>
                {
                    LoggerService.LogInfo("STATIC SCHEDULE: saving persistance storages done");
                });
            });

        /// <summary>
        /// A placeholder project from the background load has IsCollaborator false, so Next stays
        /// disabled for it.
        /// </summary>
        public bool CanNext => Config.Project != null && Config.Project.IsCollaborator;



        public bool CanPrevious => false;

        public bool SkipStep => false;

        public Visibility NextVisibility => Visibility.Visible;

        public Visibility PreviousVisibility => Visibility.Collapsed;

        public Visibility CancelVisibility => Visibility.Visible;

        public Visibility SkipVisibility => Visibility.Collapsed;

        public Visibility ReportVisibility => Visibility.Collapsed;

        public Visibility CloseVisibility => Visibility.Collapsed;

        public string Title => "Select a Project";

        public string Description => "Select the Braledor project that you intend to pull Braledor data from: ";

        public Visibility RetrieveVisibility => Visibility.Collapsed;


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The window is modal and owned by mainWindow, so the call returns only after the user
        /// closes it.
        /// </summary>
        internal static void ShowViewMore(Window mainWindow, ViewMoreViewModel viewModel)
        {
            var wnd = new ViewMoreWindow()
            {
                Owner = mainWindow,
                DataContext = viewModel
            };
            wnd.ShowDialog();
        }
    }
}
