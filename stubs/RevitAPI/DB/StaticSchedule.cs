// Stand-in for Revit's API (key schedules: their creation, their rows, column layout): what Static Schedule,
// Advanced Retrieve and the IPC handler call.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ScheduleHeadingOrientation { Horizontal, Vertical }
    public enum ScheduleHorizontalAlignment { Left, Center, Right }

    /// <summary>A row of a key schedule: an element of the schedule's category that only its key schedule shows.</summary>
    internal partial class KeyScheduleRow : Element
    {
        internal ElementId ScheduleId { get; set; }
    }

    public partial class ViewSchedule
    {
        /// <summary>A key schedule of the category: its first field is the key name.</summary>
        public static ViewSchedule CreateKeySchedule(Document document, ElementId categoryId)
        {
            var schedule = new ViewSchedule { Name = Category.GetCategory(document, categoryId).Name + " Key Schedule" };
            schedule._definition = new ScheduleDefinition(schedule, categoryId) { IsKeySchedule = true };
            schedule.KeyScheduleParameterName = schedule.Name;
            document.Create(schedule);
            schedule.Definition.AddField(ScheduleFieldType.Instance, new ElementId(BuiltInParameter.REF_TABLE_ELEM_NAME));
            return schedule;
        }
    }

    public partial class ScheduleDefinition
    {
        public void ClearFields()
        {
            Change();
            _fields.Clear();
            _filters.Clear();
            _sortGroups.Clear();
        }

        /// <summary>Whether the element is one of this schedule's rows (key schedules) or an element it lists (others).</summary>
        internal bool Owns(Element element) => ((element as KeyScheduleRow)?.ScheduleId) == (IsKeySchedule ? Schedule.Id : null);
    }

    public partial class ScheduleField
    {
        public double GridColumnWidth { get; set; } = 1.0 / 12;
        public double SheetColumnWidth { get; set; } = 1.0 / 12;
        public ScheduleHeadingOrientation HeadingOrientation { get; set; }
        public ScheduleHorizontalAlignment HorizontalAlignment { get; set; }
    }

    public partial class TableSectionData
    {
        /// <summary>In a key schedule's body: adds a row (a key element named by its number, with the schedule's parameters).</summary>
        public void InsertRow(int row)
        {
            if (_section != SectionType.Body || !_schedule.Definition.IsKeySchedule)
                throw new Exceptions.InvalidOperationException("Rows can only be inserted into the body of a key schedule.");
            var document = _schedule.Document;
            var definition = _schedule.Definition;
            var key = document.Create(new KeyScheduleRow { ScheduleId = _schedule.Id, Category = Category.GetCategory(document, definition.CategoryId) });
            int number = document.Elements.OfType<KeyScheduleRow>().Count(r => r.ScheduleId == _schedule.Id);
            key.AddParameter(BuiltInParameter.REF_TABLE_ELEM_NAME, "Key Name", StorageType.String, number.ToString());
            foreach (var parameterElement in definition.GetFieldOrder().Select(id => document.GetElement(definition.GetField(id).ParameterId)).OfType<ParameterElement>())
            {
                var parameterDefinition = parameterElement.GetDefinition();
                var storage = parameterDefinition.DataType == SpecTypeId.String.Text ? StorageType.String
                    : parameterDefinition.DataType == SpecTypeId.Length || parameterDefinition.DataType == SpecTypeId.Number ? StorageType.Double : StorageType.Integer;
                key.BindParameter(new Parameter(key, parameterDefinition, storage, parameterElement.Id, false, (parameterElement as SharedParameterElement)?.GuidValue));
            }
        }
    }
}
