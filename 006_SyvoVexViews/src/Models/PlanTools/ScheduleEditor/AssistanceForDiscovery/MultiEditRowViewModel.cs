/*
 * Supplies constant button, navigation, title and popup-position values for one assistance step.
 * None of them can change, so PropertyChanged is never raised. The members sit in a region named
 * after the interface they implement.
 */
using System.ComponentModel;
using System.Windows;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.AssistanceForDiscovery
{
    public class MultiEditRowViewModel : ISEAssistanceStepViewModel
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        #region ISEAssistanceStepViewModel
        /// <summary>
        /// Next and Skip are visible, while Cancel, Done and Close stay collapsed.
        /// </summary>
        public Visibility NextVisibility => Visibility.Visible;
        public Visibility CancelVisibility => Visibility.Collapsed;
        public Visibility SkipVisibility => Visibility.Visible;
        public Visibility DoneVisibility => Visibility.Collapsed;
        public Visibility CloseVisibility => Visibility.Collapsed;
        public bool SkipStep => false;
        public bool CanNext => true;
        public bool CanPrevious => true;
        public string StepTitle => "Multi-Edit Row";
        public PopupPosition MessagePosition => PopupPosition.Top;
        #endregion
    }
}
