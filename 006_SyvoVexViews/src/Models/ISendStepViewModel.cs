using System.Windows;

namespace SyvoVex.Views.Models
{
    /// <summary>
    /// A step of the Send wizard: which of the host's buttons it shows, whether the host passes over it,
    /// and the hook the host calls before it leaves the step.
    /// </summary>
    public interface ISendStepViewModel : IStepViewModel
    {
        Visibility NextVisibility { get; }
        Visibility PreviousVisibility { get; }
        Visibility CancelVisibility { get; }
        Visibility SkipVisibility { get; }
        Visibility SendVisibility { get; }
        Visibility SaveVisibility { get; }
        Visibility ReportVisibility { get; }
        Visibility CloseVisibility { get; }
        Visibility UserPreferencesCheckBoxVisibility { get; }
        bool SkipStep { get; }
        void UpdateSelections();
    }
}
