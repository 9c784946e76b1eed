namespace ZenvatroPlugin.Application.API.Abstract.DB;

public interface IScheduleField
{
    bool IsHidden { get; set; }
    int ParameterId { get; }
    string ColumnHeading { get; set; }
    IScheduleFieldId FieldId { get; }
    string GetName(IDocument document);
}

/// <summary>Identifies a field within its schedule definition.</summary>
public interface IScheduleFieldId
{
}
