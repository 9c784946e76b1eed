/*
 * Backs the review step of a retrieve wizard by exposing summary values from a shared
 * RetrieveConfig and the open Revit document for data binding. Most values are computed on each
 * read, so Refresh raises change notifications to make bound views read them again. Fixed flags
 * show only the Previous, Cancel and Retrieve buttons. The save-preferences choice is written
 * through to the config, and a command opens a modal explanatory window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using SyvoVex.Views.Export.Children;
using SyvoVex.Views.Import;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Export;
using SyvoVex.Views.Models.Import;

namespace SyvoVex.Views.Models.Import;

public class RetrieveReviewViewModel : IRetrieveStepViewModel
{
    private Document _document;
    private RetrieveConfig _config;
    public RetrieveConfig Config => _config;
    /// <summary>
    /// Both values read Config without a null guard, so a non-null config is needed; ProjectName is
    /// null when no Project is set.
    /// </summary>
    public string ProjectId => Config.ProjectId.ToString();
    public string ProjectName => Config.Project?.Name;

    public string DescriptionText => Config.OnlineProcess
        ? "Review what you are about to retrieve from Braledor."
        : "Review what you are about to retrieve from the local folder.";

    public string Model => _document.Title;

    /// <summary>
    /// The null-conditional chain gives an empty string when no parameter element is chosen, which
    /// in turn collapses ParameterVisibility.
    /// </summary>
    public string Parameter => Config?.HardwareSetParameterElement?.GetDefinition()?.Name ?? string.Empty;
    public Visibility ParameterVisibility => !string.IsNullOrWhiteSpace(Parameter) ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// Counts door family instances across the whole document and re-runs the query on every read,
    /// so each Refresh queries the model again; no doors gives "0".
    /// </summary>
    public string OpeningsNumber => new FilteredElementCollector(this._document)
        .OfClass(typeof(FamilyInstance))
        .OfCategory(BuiltInCategory.OST_Doors)
        .Cast<FamilyInstance>()
        .Count().ToString();

    private bool _saveUserPreferences = true;

    public bool SaveUserPreferences
    {
        get => _saveUserPreferences;
        // The config is only updated on assignment, so the field's default of true does not reach
        // Config until the checkbox is set.
        set
        {
            _saveUserPreferences = value;
            Config.IsSaveUserPreferences = _saveUserPreferences;
        }
    }

    public RetrieveReviewViewModel(RetrieveConfig config, Document document)
    {
        _document = document;
        _config = config;
    }

    public bool CanNext => true;

    public bool CanPrevious => true;

    public bool SkipStep => false;

    /// <summary>
    /// A new Command is built on each read; the parameter should be an element inside the host
    /// window so it can become the dialog's owner.
    /// </summary>
    public ICommand ViewMoreSavePreferencesCommand => new Command(        o => {
                    ShowViewMore(
                        Window.GetWindow(o as DependencyObject),
                        new ViewMoreViewModel("All your preferences will be saved and you can use them in future " +
                                              "sessions."));
                }, null
    );

    public Visibility NextVisibility => Visibility.Collapsed;

    public Visibility PreviousVisibility => Visibility.Visible;

    public Visibility CancelVisibility => Visibility.Visible;

    public Visibility SkipVisibility => Visibility.Collapsed;

    public Visibility ReportVisibility => Visibility.Collapsed;

    public Visibility CloseVisibility => Visibility.Collapsed;

    public Visibility AddProjectVisibility => Visibility.Collapsed;

    public Visibility RetrieveVisibility => Visibility.Visible;

    public Visibility UserPreferencesCheckBoxVisibility => Visibility.Collapsed;

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    public void Refresh()
    {
        OnPropertyChanged(nameof(ProjectId));
        OnPropertyChanged(nameof(ProjectName));
        OnPropertyChanged(nameof(Model));
        OnPropertyChanged(nameof(Parameter));
        OnPropertyChanged(nameof(OpeningsNumber));
    }

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
    
    internal static void ShowViewMore(Window mainWindow, ViewMoreViewModel viewModel)
    {
        // ShowDialog blocks until the window closes, and the Owner keeps it above the main window.
        viewModel.ViewSizeToContent = SizeToContent.WidthAndHeight;
        new ViewMoreWindow
            {
                Owner = mainWindow,
                DataContext = viewModel
            }
            .ShowDialog();
    }
}
