/*
 * Backs the step where the user chooses between an existing and a new static schedule, holding no
 * state beyond the StaticScheduleConfig passed in. ExistingSchedule and NewSchedule are two views
 * of the single UseExistingSchedule flag, and either setter raises notifications for both so
 * paired controls stay consistent. The info command shows a modal help window, and the navigation
 * properties fix which buttons the step shows.
 */
using SyvoVex.Models.StaticSchedule;
using SyvoVex.Views.Export.Children;
using SyvoVex.Views.Manager;
using SyvoVex.Views.Models;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Export;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SyvoVex.Views.Models.StaticSchedule;

internal class SelectOptionViewModel : IStaticScheduleStepViewModel
{
    private readonly StaticScheduleConfig _config;

    public SelectOptionViewModel(StaticScheduleConfig config)
    {
        _config = config;
    }

    public bool ExistingSchedule
    {
        get => Config.UseExistingSchedule;
        set
        {
            Config.UseExistingSchedule = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(ExistingSchedule)));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(NewSchedule)));
        }
    }
    /// <summary>
    /// Inverse of ExistingSchedule, so setting this to false selects the existing schedule.
    /// </summary>
    public bool NewSchedule
    {
        get => !Config.UseExistingSchedule;
        set
        {
            Config.UseExistingSchedule = !value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(ExistingSchedule)));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(NewSchedule)));
        }
    }

    public ICommand ShowInfoCommand
    {
        get
        {
            // The owner comes from the command parameter; a parameter that is not a Window leaves
            // the dialog without an owner.
            return new Command(windowObject => ShowViewMore(
                windowObject as Window,
                new ViewMoreViewModel("Select from the list of available options to import data.")
                {
                    ButtonName = "CLOSE",
                }));
        }
    }

    internal static void ShowViewMore(Window mainWindow, ViewMoreViewModel viewModel)
    {
        var viewMoreWindow = new ViewMoreWindow { Owner = mainWindow, DataContext = viewModel };
        viewMoreWindow.ShowDialog();
    }

    /// <summary>
    /// Both directions are always allowed, and only Next, Previous and Cancel are visible.
    /// </summary>
    public bool CanNext => true;
    public bool CanPrevious => true;
    public Visibility NextVisibility => Visibility.Visible;
    public Visibility PreviousVisibility => Visibility.Visible;
    public Visibility CancelVisibility => Visibility.Visible;
    public Visibility RetrieveVisibility => Visibility.Collapsed;
    public Visibility CloseVisibility => Visibility.Collapsed;
    public Visibility ReportVisibility => Visibility.Collapsed;

    public StaticScheduleConfig Config => _config;

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
}
