using System.ComponentModel;
using System.Windows;

namespace SyvoVex.Views.Models
{
    /// <summary>
    /// A step of the Retrieve wizard: which of the window's buttons it shows and whether it is skipped.
    /// </summary>
    public interface IRetrieveStepViewModel : IStepViewModel, INotifyPropertyChanged
    {
        bool SkipStep { get; }
        Visibility NextVisibility { get; }
        Visibility PreviousVisibility { get; }
        Visibility CancelVisibility { get; }
        Visibility SkipVisibility { get; }
        Visibility ReportVisibility { get; }
        Visibility CloseVisibility { get; }
        Visibility RetrieveVisibility { get; }
        Visibility UserPreferencesCheckBoxVisibility { get; }
    }
}
