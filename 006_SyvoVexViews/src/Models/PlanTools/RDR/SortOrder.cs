namespace SyvoVex.Views.Models.PlanTools.RDR;

/// <summary>
/// How a column of the door list is sorted; None when another column sorts it.
/// </summary>
public enum SortOrder
{
    None,
    Ascending,
    Descending
}
