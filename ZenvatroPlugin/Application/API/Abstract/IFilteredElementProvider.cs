using System;
using System.Collections.Generic;
using ZenvatroPlugin.Application.API.Abstract.DB;
using ZenvatroPlugin.Application.API.Abstract.DB.PersistantDataStorage;

namespace ZenvatroPlugin.Application.API.Abstract;

/// <summary>Finds elements of one document.</summary>
public interface IFilteredElementProvider
{
    int GetDoorsCategoryId();
    IElement GetElement(int elementId);

    /// <summary>The entity of <paramref name="schema"/> held by a data storage, or null.</summary>
    IEntity GetEntity(Guid guid, SchemaModel schema);
    IDataStorage GetDataStorage(SchemaModel schema);
    IEnumerable<IScheduleSheetInstance> GetScheduleSheetInstances();
    IEnumerable<IViewSchedule> GetViewSchedules(Func<IViewSchedule, bool> predicate);
}
