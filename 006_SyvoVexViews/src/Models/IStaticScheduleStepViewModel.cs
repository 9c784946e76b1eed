using System.Windows;

namespace SyvoVex.Views.Models
{
    /// <summary>
    /// A step of the Static Schedule wizard: which of the window's buttons it shows.
    /// </summary>
    public interface IStaticScheduleStepViewModel : IStepViewModel
    {
        Visibility NextVisibility { get; }
        Visibility PreviousVisibility { get; }
        Visibility CancelVisibility { get; }
        Visibility RetrieveVisibility { get; }
        Visibility CloseVisibility { get; }
        Visibility ReportVisibility { get; }
    }
}
