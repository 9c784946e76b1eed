/*
 * Contract for finding door schedules, telling which ones sit on sheets, creating schedules by
 * category and hiding schedule fields.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ZenvatroPlugin.Application.API.Abstract;
using ZenvatroPlugin.Application.API.Abstract.DB;
using SyvoVex.Services.Models;

namespace SyvoVex.Services.Abstract
{
    public interface IScheduleProviderService
    {
        IApplication Application { get; set; }
        IEnumerable<IViewSchedule> GetDoorSchedules();
        /// <summary>
        /// A caller can pass the same schedules here and to the next query to get both groups.
        /// </summary>
        List<ScheduleSheetPair> GetSchedulesOnSheets(IEnumerable<IViewSchedule> schedules);
        List<ScheduleSheetPair> GetSchedulesNotOnSheets(IEnumerable<IViewSchedule> schedules);
        IViewSchedule CreateSchedule(BuiltInCategory category);
        IScheduleField GetScheduleField(int scheduleId, IScheduleFieldId fieldId);
        void HideScheduleField(IScheduleField field);
    }
}
