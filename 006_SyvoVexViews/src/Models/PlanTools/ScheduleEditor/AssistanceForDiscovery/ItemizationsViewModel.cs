/*
 * Gives an assistance step fixed answers for button visibility, navigation, title and message
 * placement. Every member is a constant expression, so the declared PropertyChanged event is never
 * raised.
 */
using System.ComponentModel;
using System.Windows;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.AssistanceForDiscovery
{
    public class ItemizationsViewModel : ISEAssistanceStepViewModel
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public Visibility NextVisibility => Visibility.Visible;
        public Visibility CancelVisibility => Visibility.Collapsed;
        public Visibility SkipVisibility => Visibility.Visible;
        public Visibility DoneVisibility => Visibility.Collapsed;
        public Visibility CloseVisibility => Visibility.Collapsed;
        public bool SkipStep => false;
        public bool CanNext => true;
        public bool CanPrevious => true;
        public string StepTitle => "Itemizations";
        /// <summary>
        /// This step anchors its message popup bottom-left, unlike the top placements of the other
        /// steps here.
        /// </summary>
        public PopupPosition MessagePosition => PopupPosition.BottomLeft;
    }
}
