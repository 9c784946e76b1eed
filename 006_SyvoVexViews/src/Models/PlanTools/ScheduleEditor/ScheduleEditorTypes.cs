namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    /// <summary>
    /// Kind of parameter a column edits: an instance parameter, a type parameter (shared by every
    /// element of the type) or another field (count, formula...).
    /// </summary>
    public enum ZenvatroRvtScheduleEditorColumnType
    {
        Instance,
        Type,
        Other
    }

    /// <summary>
    /// How a column's parameter stands in the Revit schedule: a shown field, a hidden field, a
    /// parameter the schedule does not hold, or not known.
    /// </summary>
    public enum RvtParameterDisplayState
    {
        Undefined,
        Scheduled,
        Hidden,
        NonScheduled
    }
}
