/*
 * Pairs an IViewSchedule with a sheet number that starts empty rather than null.
 */
using ZenvatroPlugin.Application.API.Abstract.DB;

namespace SyvoVex.Services.Models
{
    public class ScheduleSheetPair
    {
        public IViewSchedule Schedule { get; set; }
        public string SheetNumber { get; set; } = string.Empty;
    }
}
