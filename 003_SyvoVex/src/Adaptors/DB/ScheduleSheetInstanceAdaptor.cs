/*
 * Adds the id of the placed schedule, as an int, to the element members inherited from
 * ElementAdaptor, for a schedule placed on a sheet.
 */
using Autodesk.Revit.DB;
using ZenvatroPlugin.Application.API.Abstract.DB;
using SyvoVex.Services.Common;
using System;

namespace SyvoVex.Adaptors.DB
{
    internal class ScheduleSheetInstanceAdaptor : ElementAdaptor, IScheduleSheetInstance
    {
        private readonly ScheduleSheetInstance _scheduleSheetInstance;

        public ScheduleSheetInstanceAdaptor(ScheduleSheetInstance scheduleSheetInstance)
            : base(scheduleSheetInstance)
        {
            _scheduleSheetInstance = scheduleSheetInstance ?? throw new ArgumentNullException(nameof(scheduleSheetInstance));
        }

        /// <summary>
        /// Id of the ViewSchedule that this sheet instance displays.
        /// </summary>
        public int ScheduleId => _scheduleSheetInstance.ScheduleId.GetIntValue();
    }
}
