/*
 * Groups the settings-manager options: a global workflow-guidance switch that defaults to true,
 * plus reminder, base and premium guidance settings, which start null.
 */
namespace SyvoVex.Models
{
    public class SettingsManagerModel
    {
        public bool ShowAllWorkflowGuidance { get; set; } = true;

        public ReminderConfigModel ReminderSettings { get; set; }

        public BaseFeaturesGuidanceConfigModel BaseFeaturesGuidanceSettings { get; set; }

        public PremiumFeaturesGuidanceConfigModel PremiumFeaturesGuidanceSettings { get; set; }
    }
}
