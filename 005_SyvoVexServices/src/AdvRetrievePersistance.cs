/*
 * Immutable holder of the values AdvRetrievePersistanceService.Load returns: a project id,
 * schedule ids, a hardware set parameter id and a reminder flag.
 */
namespace SyvoVex.Services
{
    public class AdvRetrievePersistance (long projectId, string[] scheduleIds, string hardwareSetParameterId, bool showIntroMessage)
    {
        public long ProjectId { get; } = projectId;
        public string[] ScheduleIds { get; } = scheduleIds;
        public string HardwareSetParameterId { get; } = hardwareSetParameterId;
        public bool DoNotShowIntroMessage { get; } = showIntroMessage;
    }
}
