namespace ZenvatroPlugin.Application.API.Abstract.DB;

/// <summary>A schedule placed on a sheet; <see cref="IElement.OwnerViewId"/> is the sheet.</summary>
public interface IScheduleSheetInstance : IElement
{
    int ScheduleId { get; }
}
