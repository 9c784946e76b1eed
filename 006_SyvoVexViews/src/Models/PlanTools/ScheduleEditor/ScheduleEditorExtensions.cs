/*
 * Maps a Revit schedule field type to the editor's column type, either directly or from a
 * SchedulableField or ScheduleField.
 */
using Autodesk.Revit.DB;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    internal static class ScheduleEditorExtensions
    {
        /// <summary>
        /// Both field overloads delegate to the ScheduleFieldType switch below, so all three return
        /// the same result for the same type.
        /// </summary>
        public static ZenvatroRvtScheduleEditorColumnType GetColumnType(this SchedulableField schedulableField)
        {
            return GetColumnType(schedulableField.FieldType);
        }

        public static ZenvatroRvtScheduleEditorColumnType GetColumnType(this ScheduleField field)
        {
            return GetColumnType(field.FieldType);
        }

        /// <summary>
        /// Instance maps to Instance and ElementType maps to Type, while every other field type
        /// falls to Other.
        /// </summary>
        public static ZenvatroRvtScheduleEditorColumnType GetColumnType(this ScheduleFieldType type)
        {
            switch (type)
            {
                case ScheduleFieldType.Instance:
                    return ZenvatroRvtScheduleEditorColumnType.Instance;
                case ScheduleFieldType.ElementType:
                    return ZenvatroRvtScheduleEditorColumnType.Type;
                default:
                    return ZenvatroRvtScheduleEditorColumnType.Other;
            }
        }
    }
}
