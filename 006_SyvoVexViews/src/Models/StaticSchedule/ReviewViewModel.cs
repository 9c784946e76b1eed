/*
 * Review step of the static schedule flow, showing the project, model, schedule, parameter and
 * detail level taken from the StaticScheduleConfig passed in at construction. Each getter reads
 * the config when it is called and caches nothing. Bound views refresh only when Update raises
 * change notifications. The navigation flags make this the last step: going back is allowed, Next
 * is disabled and hidden, and Retrieve is shown.
 */
using SyvoVex.Models.StaticSchedule;
using System.Windows;

namespace SyvoVex.Views.Models.StaticSchedule;

internal class ReviewViewModel: IStaticScheduleStepViewModel
{
    private readonly StaticScheduleConfig _config;

    private readonly string _modelname;


    public ReviewViewModel(StaticScheduleConfig config)
    {
        _config = config;
    }


    #region Properties
    public string ProjectId
    {
        get
        {
            return Config.Project.Id.ToString();
        }
    }

    public string ProjectName => Config.Project.Name.ToString();

    public string ModelName => Config.ModelName;

    public string Schedule => Config.ScheduleCreationOptions.ScheduleName;

    public string ParameterName => Config.ScheduleCreationOptions.ParameterName;

    public string DataOptionsString => Config.DataOptionsSelection.DetailLevel;
    #endregion


    /// <summary>
    /// Raises a change notification for each displayed property so bindings re-read the config;
    /// call it after the config is edited, or the view keeps showing the old values.
    /// </summary>
    public void Update()
    {
        PropertyChanged?.Invoke(this, new(nameof(ProjectId)));
        PropertyChanged?.Invoke(this, new(nameof(ProjectName)));
        PropertyChanged?.Invoke(this, new(nameof(ModelName)));
        PropertyChanged?.Invoke(this, new(nameof(Schedule)));
        PropertyChanged?.Invoke(this, new(nameof(ParameterName)));
        PropertyChanged?.Invoke(this, new(nameof(DataOptionsString)));
    }

    /// <summary>
    /// Next is both disabled and collapsed, so this step cannot move forward; only Previous, Cancel
    /// and Retrieve stay available.
    /// </summary>
    public bool CanNext => false;
    public bool CanPrevious => true;

    public Visibility NextVisibility => Visibility.Collapsed;
    public Visibility PreviousVisibility => Visibility.Visible;
    public Visibility CancelVisibility => Visibility.Visible;
    public Visibility RetrieveVisibility => Visibility.Visible;
    public Visibility CloseVisibility => Visibility.Collapsed;

    public StaticScheduleConfig Config => _config;


    public Visibility ReportVisibility => Visibility.Collapsed;

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
}
