/*
 * Header names that BraledorScheduleModel looks up in a schedule's first row with exact matching,
 * plus the placeholder cell text that is read as empty.
 */
namespace SyvoVex.Models
{
    public static class FieldConstants
    {
        /// <summary>
        /// The door getters compare against this case-insensitively, so "[blank]" also reads as
        /// empty.
        /// </summary>
        public const string BlankValue = "[BLANK]";
        public static readonly string BraledorIdField = "braledorId";
        public static readonly string HardwareSetField = "hardwareSet";
        public static readonly string HardwareSetFieldV2 = "hardwareSetNumber";
        public static readonly string MarkNumber = "doorNumber";
        public static readonly string HardwareSetRemarks = "hardwareSetRemarks";
        public static readonly string HardwareSetOperationalDescription = "hardwareSetOperationalDescription";
        public static readonly string Products = "products";
        public static readonly string Electrified = "electrified";
        public static readonly string DoorUrlField = "doorUrl";
    }
}
