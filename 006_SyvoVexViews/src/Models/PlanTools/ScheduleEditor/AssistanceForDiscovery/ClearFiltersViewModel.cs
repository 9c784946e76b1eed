using System.ComponentModel;
using System.Windows;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.AssistanceForDiscovery
{
    internal class ClearFiltersViewModel : ISEAssistanceStepViewModel
    {
        #region public properties

        public Visibility NextVisibility => Visibility.Visible;
        public Visibility CancelVisibility => Visibility.Collapsed;
        public Visibility SkipVisibility => Visibility.Visible;
        public Visibility DoneVisibility => Visibility.Collapsed;
        public Visibility CloseVisibility => Visibility.Collapsed;
        
        public bool SkipStep => false;

        /// <summary>
        ///     Gets a value indicating whether this instance can go forward.
        /// </summary>
        public bool CanNext => true;

        /// <summary>
        ///     Gets a value indicating whether this instance can go backward.
        /// </summary>
        public bool CanPrevious => true;

        /// <summary>
        ///     Gets the StepTitle
        /// </summary>
        public string StepTitle => "Clear Filters";

        public PopupPosition MessagePosition => PopupPosition.TopLeft;

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
