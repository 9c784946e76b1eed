/*
 * Holds on/off switches for the add-in's reminder and acknowledgment prompts; every switch starts
 * true except ShowSurveyPrompt, which starts false.
 */
namespace SyvoVex.Models
{
    public class ReminderConfigModel
    {
        public bool ShowSurveyPrompt { get; set; }
        public bool ShowSyncReminder { get; set; } = true;
        public bool ShowDataExchangeOptionsView { get; set; } = true;
        public bool ShowSharedParameterPrompt { get; set; } = true;
        public bool PremiumAcknowledgment { get; set; } = true;
        public bool StaticScheduleAcknowledgment { get; set; } = true;
        public bool ShowShareDrawingsReminder { get; set; } = true;
    }
}
