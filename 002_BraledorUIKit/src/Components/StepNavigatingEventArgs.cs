namespace Braledor.UIKit.Components;

/// <summary>
/// Event args for step navigating
/// </summary>
public class StepNavigatingEventArgs : EventArgs
{
    /// <summary>
    /// Current step
    /// </summary>
    public Step Step { get; set; }

    /// <summary>
    /// Navigation direction
    /// </summary>
    public StepNavigationDirection Direction { get; set; }

    /// <summary>
    /// Index of target step
    /// </summary>
    public int TargetIndex { get; set; }

    /// <summary>
    /// Is event handled with some actions in component user
    /// </summary>
    public bool Handled { get; set; }
}
