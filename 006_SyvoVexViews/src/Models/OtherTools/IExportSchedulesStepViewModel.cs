using System.ComponentModel;
using System.Windows;

namespace SyvoVex.Views.Models.OtherTools
{
    /// <summary>A step of the Export Schedules window: which of the window's buttons it shows.</summary>
    public interface IExportSchedulesStepViewModel : INotifyPropertyChanged
    {
        Visibility PreviousVisibility { get; }
        Visibility SaveVisibility { get; }
        Visibility NextVisibility { get; }
        Visibility CancelVisibility { get; }
        Visibility BackVisibility { get; }
        bool PreviousButtonEnabled { get; }
        void Refresh();
    }
}
