/*
 * Adapts a Revit ScheduleDefinition to IScheduleDefinition. It exposes the definition's category
 * id as an int and whether the definition belongs to a key schedule.
 */
using Autodesk.Revit.DB;
using ZenvatroPlugin.Application.API.Abstract.DB;
using SyvoVex.Services.Common;
using System;
using System.Collections.Generic;

namespace SyvoVex.Adaptors.DB
{
    public class ScheduleDefinitionAdaptor : IScheduleDefinition
    {
        /// <summary>
        /// Set once by the constructor and never null. ViewScheduleAdaptor passes in its schedule's
        /// Definition.
        /// </summary>
        private readonly ScheduleDefinition _scheduleDefinition;

        public ScheduleDefinitionAdaptor(ScheduleDefinition scheduleDefinition)
        {
            _scheduleDefinition = scheduleDefinition ?? throw new ArgumentNullException(nameof(scheduleDefinition));
        }

        /// <summary>
        /// Converted with the GetIntValue extension and read fresh from the wrapped definition on
        /// each access.
        /// </summary>
        public int CategoryId => _scheduleDefinition.CategoryId.GetIntValue();

        /// <summary>
        /// Read through on every call, so it reflects the current state of the wrapped definition.
        /// </summary>
        public bool IsKeySchedule => _scheduleDefinition.IsKeySchedule;

        public IScheduleField GetField(IScheduleFieldId fieldId)
        {
            throw new NotImplementedException();
        }

        public IList<IScheduleFieldId> GetFieldOrder()
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IScheduleField> GetSchedulableFields()
        {
            throw new NotImplementedException();
        }

        public void RemoveField(IScheduleFieldId rvtFieldFieldId)
        {
            throw new NotImplementedException();
        }

        public void SetFieldOrder(List<IScheduleFieldId> newOrder)
        {
            throw new NotImplementedException();
        }
    }
}
