namespace SyvoVex.Views.Models
{
    /// <summary>
    /// A step of the Advanced Retrieve wizard; it offers the window what a Retrieve step offers.
    /// </summary>
    public interface IAdvRetrieveStepViewModel : IRetrieveStepViewModel
    {
    }
}
