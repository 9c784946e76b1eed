/*
 * Read-only name and opening count for one schedule in a summary.
 */
namespace SyvoVex.Models;

public interface IScheduleExportDataSummary
{
    string ScheduleName { get; }
    int NumberOfOpenings { get; }
}
