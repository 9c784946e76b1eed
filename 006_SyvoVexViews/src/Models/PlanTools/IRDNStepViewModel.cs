namespace SyvoVex.Views.Models.PlanTools
{
    /// <summary>
    /// A step of the room-to-door renumbering wizard: besides moving on and back, whether the rules
    /// can be saved to or loaded from a file while the step is shown.
    /// </summary>
    public interface IRDNStepViewModel : IStepViewModel
    {
        bool CanSave { get; }
        bool CanLoad { get; }
    }
}
