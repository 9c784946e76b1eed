/*
 * Captures a schedule's name and its category's name for an export list with a check box; the
 * category name is empty when the lookup finds no category.
 */
using Autodesk.Revit.DB;

namespace SyvoVex.Views.Models.OtherTools
{
    /// <summary>A schedule offered for export.</summary>
    public class ExportScheduleViewModel
    {
        public ExportScheduleViewModel(ViewSchedule schedule)
        {
            Schedule = schedule;
            Name = schedule.Name;
            CategoryName = Category.GetCategory(schedule.Document, schedule.Definition.CategoryId)?.Name ?? string.Empty;
        }

        public ViewSchedule Schedule { get; }
        public string Name { get; }
        public string CategoryName { get; }
        public bool IsChecked { get; set; }
    }
}
