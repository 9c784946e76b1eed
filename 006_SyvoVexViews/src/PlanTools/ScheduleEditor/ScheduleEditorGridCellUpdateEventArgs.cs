using System;

namespace SyvoVex.Views.PlanTools.ScheduleEditor;

/// <summary>
/// Provides data for a command that was raised due to a user interaction.
/// </summary>
public class ScheduleEditorGridCellUpdateEventArgs : EventArgs
{
    /// <summary>
    /// Initializes a new <see cref="ScheduleEditorGridCellUpdateEventArgs"/>.
    /// </summary>
    /// <param name="newValue">New value to apply to the underlying field.</param>
    public ScheduleEditorGridCellUpdateEventArgs( Tuple<int, int, object> newValue ) :
        base()
    {
        NewValue = newValue ?? throw new ArgumentNullException( nameof( newValue ) );
    }

    /// <summary>
    /// Gets or sets a value indicating whether the command that raised this event
    /// should be executed.
    /// </summary>
    public bool Cancel { get; set; } = false;

    /// <summary>
    /// Gets the new value to apply to the underlying field.
    /// </summary>
    public Tuple<int, int, object> NewValue { get; }
}
