/*
 * Fixes the presentation of an internal assistance step with constants: button visibilities,
 * navigation flags, title and popup position. Because none can change, PropertyChanged is declared
 * but never raised.
 */
using System.ComponentModel;
using System.Windows;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.AssistanceForDiscovery
{
    internal class MenuOptionsViewModel : ISEAssistanceStepViewModel
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public Visibility NextVisibility => Visibility.Visible;
        public Visibility CancelVisibility => Visibility.Collapsed;
        /// <summary>
        /// Unlike the other steps, Skip is collapsed here, which leaves Next as the only visible
        /// button.
        /// </summary>
        public Visibility SkipVisibility => Visibility.Collapsed;
        public Visibility DoneVisibility => Visibility.Collapsed;
        public Visibility CloseVisibility => Visibility.Collapsed;
        public bool SkipStep => false;
        public bool CanNext => true;
        public bool CanPrevious => true;
        public string StepTitle => "MenuOptions";
        public PopupPosition MessagePosition => PopupPosition.TopLeft;
    }
}
