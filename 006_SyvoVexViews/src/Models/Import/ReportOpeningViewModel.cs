/*
 * Holds one opening's report row (element id, mark number, HWSet and prior value), each starting
 * as an empty string rather than null.
 */
namespace SyvoVex.Views.Models.Import
{
    public class ReportOpeningViewModel : TreeViewNode
    {
        public string ElementId { get; set; } = string.Empty;
        public string MarkNumber { get; set; } = string.Empty;
        public string HWSet { get; set; } = string.Empty;
        public string PreviousValue { get; set; } = string.Empty; 
    }
}
