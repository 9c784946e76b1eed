// Stand-in for Revit's API (sheets and schedule fields as the Send wizard reads them): whether a sheet
// can be printed, and the data type of a schedule field.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class ViewSheet
    {
        /// <summary>False for placeholder sheets, which Revit cannot print.</summary>
        public bool CanBePrinted => !IsPlaceholder;

        public bool IsPlaceholder { get; set; }
    }

    public partial class ScheduleField
    {
        /// <summary>The data type of the field's parameter, as the elements of the model hold it (text when none does).</summary>
        public ForgeTypeId GetSpecTypeId()
            => Owner.Schedule.Document.Elements.Select(e => Owner.FieldParameter(e, this)).FirstOrDefault(p => p != null)?.Definition.GetDataType()
               ?? SpecTypeId.String.Text;
    }
}
