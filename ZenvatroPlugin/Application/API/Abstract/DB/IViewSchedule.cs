/*
 * Declares a schedule view with settable display options, text types given by integer id, a
 * replaceable schedule definition and some read-only flags, such as whether it is a template.
 */
namespace ZenvatroPlugin.Application.API.Abstract.DB;

public interface IViewSchedule : IView
{
    bool IsHeaderFrozen { get; set; }
    int TitleTextTypeId { get; set; }
    bool IsTitleblockRevisionSchedule { get; }
    bool UseStripedRowsOnSheets { get; set; }
    bool HasStripedRows { get; set; }
    double ImageRowHeight { get; set; }
    string KeyScheduleParameterName { get; set; }
    bool IsInternalKeynoteSchedule { get; }
    int HeaderTextTypeId { get; set; }
    int BodyTextTypeId { get; set; }
    IScheduleDefinition Definition { get; set; }
    bool IsTemplate { get; }
}
