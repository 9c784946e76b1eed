/*
 * User flags for which premium feature guidance to show. Each starts true, so a new instance, or
 * JSON that omits a flag, shows that guidance.
 */
namespace SyvoVex.Models
{
    public class PremiumFeaturesGuidanceConfigModel
    {
        public bool ShowAllFeaturesGuidance { get; set; } = true;
        public bool ShowScheduleEditorGuidance { get; set; } = true;
        public bool ShowAdvancedRetrieveGuidance { get; set; } = true;
        public bool ShowFindAndReplaceGuidance { get; set; } = true;
        public bool ShowSpellCheckGuidance { get; set; } = true;
    }
}
