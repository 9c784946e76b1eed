using System.ComponentModel;
using System.Windows;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor.AssistanceForDiscovery
{
    /// <summary>
    /// Where the assistance popup stands next to the element it points at.
    /// </summary>
    public enum PopupPosition
    {
        Top,
        TopLeft,
        TopRight,
        BottomLeft
    }

    /// <summary>
    /// A step of the schedule editor's assistance tour.
    /// </summary>
    public interface ISEAssistanceStepViewModel : IStepViewModel, INotifyPropertyChanged
    {
        Visibility NextVisibility { get; }
        Visibility CancelVisibility { get; }
        Visibility SkipVisibility { get; }
        Visibility DoneVisibility { get; }
        Visibility CloseVisibility { get; }
        bool SkipStep { get; }
        string StepTitle { get; }
        PopupPosition MessagePosition { get; }
    }

    /// <summary>
    /// A step of the assistance stepper: its title and its content.
    /// </summary>
    public class StepModel
    {
        public string Title { get; set; }

        public IStepViewModel Content { get; set; }
    }

    public class SelectRowsViewModel : ISEAssistanceStepViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public Visibility NextVisibility => Visibility.Visible;
        public Visibility CancelVisibility => Visibility.Collapsed;
        public Visibility SkipVisibility => Visibility.Visible;
        public Visibility DoneVisibility => Visibility.Collapsed;
        public Visibility CloseVisibility => Visibility.Collapsed;
        public bool SkipStep => false;
        public bool CanNext => true;
        public bool CanPrevious => true;
        public string StepTitle => "Select Rows";
        public PopupPosition MessagePosition => PopupPosition.TopRight;
    }
}
