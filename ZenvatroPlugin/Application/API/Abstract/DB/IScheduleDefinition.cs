/*
 * Lets callers read a schedule's category and fields, and change which fields it holds and in what
 * order, by field id.
 */
using System.Collections.Generic;

namespace ZenvatroPlugin.Application.API.Abstract.DB;

public interface IScheduleDefinition
{
    int CategoryId { get; }
    bool IsKeySchedule { get; }
    IScheduleField GetField(IScheduleFieldId fieldId);
    IList<IScheduleFieldId> GetFieldOrder();
    IEnumerable<IScheduleField> GetSchedulableFields();
    void RemoveField(IScheduleFieldId fieldId);
    void SetFieldOrder(List<IScheduleFieldId> newOrder);
}
