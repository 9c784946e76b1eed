/*
 * Describes a key schedule by id, name and parameter name, and gives the name and parameter name
 * used when creating one.
 */
namespace SyvoVex.Models.StaticSchedule
{
    public class KeySchedule
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ParameterName { get; set; }
    }

    public class KeyScheduleCreationOptions
    {
        public string ScheduleName { get; set; }
        public string ParameterName { get; set; }
    }
}
