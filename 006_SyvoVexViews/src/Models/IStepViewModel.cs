namespace SyvoVex.Views.Models
{
    /// <summary>
    /// A step of a wizard: whether the user may go on to the next step or back to the previous one.
    /// </summary>
    public interface IStepViewModel
    {
        bool CanNext { get; }
        bool CanPrevious { get; }
    }
}
