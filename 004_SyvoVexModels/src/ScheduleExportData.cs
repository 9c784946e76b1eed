/*
 * Records whether a sheet exported successfully, and pairs a schedule name with its opening count
 * for the summary interface.
 */
namespace SyvoVex.Models
{
    public class SheetExportData
    {
        public string Name { get; set; }
        public bool IsExportSuccessful { get; set; }
    }

    public class ScheduleExportDataSummary : IScheduleExportDataSummary
    {
        public string ScheduleName { get; set; }
        public int NumberOfOpenings { get; set; }
    }
}
