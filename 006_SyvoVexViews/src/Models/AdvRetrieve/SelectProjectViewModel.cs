/*
 * Runs the project-selection step of an advanced retrieval wizard for a Revit document. It loads
 * the Braledor project list on a background worker and shows it filtered by a case-insensitive
 * text filter. When loading finishes, it preselects the project matching the config's ProjectId,
 * or else the last project stored in the document, and moves that project to the top of the list.
 * CurrentProject reads and writes Config.Project, so the selection lives in the config shared with
 * the other steps. SaveSelectionCommand clears the config's other retrieval sources and persists
 * the project id with related settings to the document. The warning dialogs read IsDataReady and
 * IsDataOutOfDate, which CheckWarningsAvailable fills from the service's retrieval files.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Views.AdvRetrieve;
using SyvoVex.Views.Common;
using SyvoVex.Views.Export.Children;
using SyvoVex.Views.Import;
using SyvoVex.Views.Import.Children;
using SyvoVex.Views.Import.Children.SelectProjectWarnings;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Export;
using SyvoVex.Views.Models.Import;
using CommonCommand = SyvoVex.Views.Models.Common.Command;

namespace SyvoVex.Views.Models.AdvRetrieve;

internal class SelectProjectViewModel : IAdvRetrieveStepViewModel
{
    private Document _document;
    /// <summary>
    /// Age threshold in whole days for IsDataOutOfDate: when the newest retrieval file is 14 or
    /// more full days old, the project counts as out of date.
    /// </summary>
    private const int daysBeforeDataIsOutOfDate = 14;
    /// <summary>
    /// Loaded once in the constructor and compared against LastProjectPersistance.Empty to decide
    /// whether a stored fallback project exists.
    /// </summary>
    private LastProjectPersistance _lastProject;
    private RetrieveConfig _config;

    public RetrieveConfig Config { get { return _config; } }
    
    private readonly IBraledorService _braledorService;
    private ObservableCollection<ProjectModel> _projects;
    public ObservableCollection<ProjectModel> Projects
    {
        get
        {
            return _projects;
        }
        set
        {
            _projects = value;
            OnPropertyChanged("Projects");
        }
    }

    private ObservableCollection<ProjectModel> _allProjects;
    public ObservableCollection<ProjectModel> AllProjects
    {
        get { return _allProjects; }
        set
        {
            _allProjects = value;
            // Rebuilds the visible list from the new full list and reapplies the current filter.
            // With no filter, both properties share the same collection instance, so the
            // reordering done later in GetProjectsInBackground also shows in Projects. Projects is
            // notified by hand because its setter is bypassed.
            _projects = value == null || string.IsNullOrEmpty(_filter) ? value : new ObservableCollection<ProjectModel>(value.Where(p => p.Name.ToLower().Contains(_filter)));
            OnPropertyChanged("AllProjects");
            OnPropertyChanged("Projects");
        }
    }

    public ProjectModel CurrentProject
    {
        get { return Config.Project; }
        set
        {
            Config.Project = value;
            OnPropertyChanged("CurrentProject");
            LoggerService.LogInfo("ADV RETRIEVE: Selected Project: " + CurrentProject?.Name);
        }
    }

    private string _filter;
    public string Filter
    {
        get
        {
            return _filter;
        }
        set
        {
            // The filter is lowercased here and names are lowercased in the Where, so "AB" matches
            // "Lab Tower". The list is always rebuilt from _allProjects rather than from Projects,
            // so deleting characters widens the results again.
            _filter = value.ToLower();
            _projects = new ObservableCollection<ProjectModel>(
                (_allProjects ?? Enumerable.Empty<ProjectModel>()).Where(p => p.Name.ToLower().Contains(_filter)));
            OnPropertyChanged("Filter");
            OnPropertyChanged("Projects");
        }
    }

    public SelectProjectViewModel(RetrieveConfig config, Document document, IBraledorService braledorService)
    {
        _document = document;
        _config = config;
        _braledorService = braledorService ?? throw new ArgumentNullException(nameof(braledorService));
        // Loaded before the worker starts because the completion handler reads _lastProject.
        _lastProject = LastProjectPersistanceSchema.Load(_document);
        GetProjectsInBackground();
    }

    public ICommand ClearAllCommand
    {
        get
        {
            // A new command instance is created on every get.
            return new CommonCommand(
                o =>
                {
                    CurrentProject = null;
                    OnPropertyChanged(nameof(CurrentProject));
                },
                o =>
                {
                    // Enabled only when a project is selected and the visible list is not empty.
                    return CurrentProject != null && Projects.Count > 0;
                }
            );
        }
    }

    public ICommand RefreshCommand
    {
        get
        {
            return new CommonCommand(
                args => { GetProjectsInBackground(); });
        }
    }

    /// <summary>
    /// Data counts as ready when the service returns at least one Revit retrieval file for the id;
    /// the service is queried on every call.
    /// </summary>
    private bool IsDataReady(long projId) {
        return _braledorService.GetRevitRetrievalFiles(projId).Any();
    }

    public void GetProjectsInBackground()
    {
        // Starts empty, so if GetProjects throws, the completion handler still assigns an empty
        // list.
        ObservableCollection<ProjectModel> recivedProjectsFromBraledor = new ObservableCollection<ProjectModel>();

        var projectsBw = new System.ComponentModel.BackgroundWorker();
        // Only the service call runs on the worker thread; all property updates happen in
        // RunWorkerCompleted.
        projectsBw.DoWork += (o, args) => {
            recivedProjectsFromBraledor = new ObservableCollection<ProjectModel>(_braledorService.GetProjects());
        };
        projectsBw.RunWorkerCompleted += (o, args) => {
            // Errors are only logged and shown to the user; execution continues below with
            // whatever list was received.
            if (args.Error != null)
            {
                LoggerService.LogInfo("ADV RETRIEVE: Failed to load projects: " + args.Error.Message);
                MessageBox.Show("Unable to load projects: " + args.Error.Message, "Select a Project", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            AllProjects = recivedProjectsFromBraledor;
            // Selection order: the config's ProjectId first, then the stored last project.
            ProjectModel project = AllProjects.FirstOrDefault(p => p.Id == _config.ProjectId);
            if (project == null && _lastProject != LastProjectPersistance.Empty)
            {
                project = AllProjects.FirstOrDefault(p => p.Id == _lastProject.ProjectId);
                if (project == null)
                {
                    // The rebuilt project has IsCollaborator false, so CanNext stays false while
                    // it is selected.
                    project = new ProjectModel
                    {
                        Id = _lastProject.ProjectId,
                        Name = _lastProject.ProjectName,
                        IsCollaborator = false,
                        ShowProjectWarning = false
                    };
                }
            }

            if (project != null)
            {
                _config.ProjectId = project.Id;
                // Moves the project to the top, so [A, B, C] with B preselected becomes [B, A, C].
                // For a rebuilt placeholder, Remove finds nothing and Insert adds it.
                AllProjects.Remove(project);
                AllProjects.Insert(0, project);
                CurrentProject = project;
            }
        };
        projectsBw.RunWorkerAsync();
    }

    public ICommand ViewMoreCommand => SelectDataOptionsViewModel.ViewMoreCommand;

    public ICommand ViewWarningCommand {
        get {
            return new CommonCommand(
                o => {
                    // The command parameter is expected to be the ListBoxItem whose DataContext is
                    // the project; the item's window owns the dialog.
                    System.Windows.Controls.ListBoxItem btn = o as System.Windows.Controls.ListBoxItem;
                    ProjectModel project = btn.DataContext as ProjectModel;
                    ShowAvailableWarnings(project, Window.GetWindow(btn));
                }
            );
        }
    }

    public void ShowAvailableWarnings(Window mainWindow = null)
    {
        ShowAvailableWarnings(CurrentProject, mainWindow);
    }

    public void ShowAvailableWarnings(ProjectModel project, Window mainWindow)
    {
        // A null project opens no dialog.
        if (project == null) return;
        ZenvatroMessageWindowViewModel vm = new ZenvatroMessageWindowViewModel();
        vm.RightButtonText = "CLOSE";
        vm.RightButtonCommand = vm.CloseCommand;
        bool show = false;
        if (!project.IsCollaborator && show)
        {
            vm.Header = "Not a Collaborator";
            var u = new LearnMoreMessageControl();
            u.Text = "You are not a collaborator on this\nproject.";
            u.LearnMoreCommand =
                new CommonCommand(obj => ShowViewMore((Window)obj,
                        new ViewMoreViewModel(
                            "You are not currently listed as a collaborator on the project selected." + Environment.NewLine + Environment.NewLine +
                            "You can place a request to be added as a collaborator to this Braledor project in order to continue to use the Braledor4Revit add-in." + Environment.NewLine + Environment.NewLine +
                            "A current team member or your Hardware Consultant can add you as a collaborator.")
                        { ViewSizeToContent = SizeToContent.WidthAndHeight }));
            vm.Content = u;
        }
        else if (!project.IsDataReady)
        {
            // Shown when CheckWarningsAvailable found no retrieval files. If this branch does not
            // apply, the dialog still opens with only the CLOSE button configured.
            vm.Header = "No Data Available";
            var u = new NotReadyYetControl();
            vm.Content = u;
        }
        // Opens modally, owned by mainWindow.
        ZenvatroMessageWindow.ShowDialog(vm, mainWindow);
    }


    public ICommand SaveSelectionCommand
    {
        get
        {
            return new CommonCommand(
                o => {
                    // The parameter must be the Window, because it feeds the BorrowedPreprocessor
                    // passed to Save.
                    Window mainWindow = (Window)o;

                    //make sure to avoid using the other retrievals!
                    _config.Models = null;
                    _config.DropboxFile = null;

                    //save selected project
                    _config.ProjectId = _config.Project != null ? _config.Project.Id : 0;
                    // When no project is selected, id 0 is saved. It is persisted together with
                    // the schedule ids, parameter id and intro-message flag.
                    AdvRetrievePersistanceService.Save(_document, _config.ProjectId, _config.ScheduleIds, _config.HardwareSetParameterId, _config.DoNotShowIntroMessage,
                        new BorrowedPreprocessor(mainWindow));
                }
            );
        }
    }

    public void CheckWarningsAvailable(ProjectModel project)
    {
        // Each flag queries the service separately, so one call makes two GetRevitRetrievalFiles
        // requests.
        project.IsDataReady = IsDataReady(project.Id);
        project.IsDataOutOfDate = IsDataOutOfDate(project);
    }

    public bool CheckWarningsAvailable()
    {
        CheckWarningsAvailable(CurrentProject);
        // True means a warning should be shown because the current project has no retrieval files.
        return !CurrentProject.IsDataReady;
    }

    public bool IsDataOutOfDate(ProjectModel project) {
        // Sorts ascending by CreatedOn and takes the last entry, i.e. the newest file; with no
        // files the date is null and the result is false.
        DateTime? lastSubmissionDate = _braledorService.GetRevitRetrievalFiles((long)project.Id)
            .OrderBy(item => item.CreatedOn).LastOrDefault()?.CreatedOn;
        if(lastSubmissionDate.HasValue) {
            // TimeSpan.Days truncates, so 13 days 23 hours gives 13 (not out of date), while
            // exactly 14 days gives true.
            if ((DateTime.Now - lastSubmissionDate.Value).Days >= daysBeforeDataIsOutOfDate)
                return true;
        }
        return false;
    }

    #region IRetrieveStepViewModel Interface

    /// <summary>
    /// This step shows only the Next and Cancel buttons.
    /// </summary>
    public new Visibility NextVisibility { get {  return Visibility.Visible; } }
    public new Visibility PreviousVisibility { get { return Visibility.Hidden; } }
    public new Visibility CancelVisibility { get { return Visibility.Visible; } }
    public new Visibility SkipVisibility { get { return Visibility.Hidden; } }
    public new Visibility ReportVisibility { get { return Visibility.Hidden; } }
    public new Visibility CloseVisibility { get { return Visibility.Hidden; } }

    public new bool CanNext {
        get {
            // Next is allowed only for a selected project on which the user is a collaborator.
            return Config.Project != null && Config.Project.IsCollaborator;
        }
    }
    public new bool CanPrevious => false;
    public new bool SkipStep => false;

    #endregion

    public new event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    internal static void ShowViewMore(Window mainWindow, ViewMoreViewModel viewModel)
    {
        // Modal dialog owned by mainWindow.
        ViewMoreWindow window = new ViewMoreWindow() { Owner = mainWindow, DataContext = viewModel };
        window.ShowDialog();
    }
    public new Visibility RetrieveVisibility { get { return Visibility.Hidden; } }

    public new string Title
    {
        get
        {
            return "Select a Project";
        }
    }

    public new string Description
    {
        get
        {
            return "Select the Braledor project that you intend to pull Braledor data from: ";
        }
    }

    public new Visibility UserPreferencesCheckBoxVisibility => Visibility.Hidden;

}
