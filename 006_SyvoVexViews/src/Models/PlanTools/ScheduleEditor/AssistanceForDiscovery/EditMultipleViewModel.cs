/*
 * Describes a fixed "Edit Multiple" step of the assistance walkthrough where every property is
 * constant. It shows Next and Skip, hides Cancel, Done and Close, always allows moving in both
 * directions, and places its message popup at the top left. Nothing in the class raises
 * PropertyChanged.
 */
using System.ComponentModel;
using System.Windows;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.AssistanceForDiscovery
{
    public class EditMultipleViewModel : ISEAssistanceStepViewModel
    {
        #region public properties

        public Visibility NextVisibility => Visibility.Visible;
        public Visibility CancelVisibility => Visibility.Collapsed;
        public Visibility SkipVisibility => Visibility.Visible;
        public Visibility DoneVisibility => Visibility.Collapsed;
        public Visibility CloseVisibility => Visibility.Collapsed;
        
        public bool SkipStep => false;
        
        public bool CanNext => true;
        
        public bool CanPrevious => true;
        
        public string StepTitle => "Edit Multiple";

        public PopupPosition MessagePosition => PopupPosition.TopLeft;

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion		
    }
}
