/*
 * Identifies one schedule field by int id and whether it is scheduled.
 */
namespace SyvoVex.Models
{
    public class ScheduleEditorSettingFieldInfo
    {
        public int FieldId { get; set; }
        public bool IsScheduled { get; set; }
    }
}
