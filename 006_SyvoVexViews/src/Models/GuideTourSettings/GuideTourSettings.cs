namespace SyvoVex.Views.Models.GuideTourSettings
{
    /// <summary>
    /// Whether each tool shows its guide tour, for this session; every tour is shown until the user turns it off.
    /// </summary>
    public sealed class GuideTourSettings
    {
        public static GuideTourSettings Default { get; } = new GuideTourSettings();

        public bool IsShowGuideTourOnSendView { get; set; } = true;
        public bool IsShowGuideTourOnRetrieveView { get; set; } = true;
        public bool IsShowGuideTourOnAdvancedRetrieveView { get; set; } = true;
        public bool IsShowGuideTourOnRDRView { get; set; } = true;
        public bool IsShowGuideTourOnSchedulEditorView { get; set; } = true;
        public bool IsShowGuideTourOnExportScheduleView { get; set; } = true;
        public bool IsShowGuideTourOnFindAndReplaceView { get; set; } = true;
        public bool IsShowGuideTourOnSpellCheckView { get; set; } = true;
        public bool SettingsManagerIsShowGuideTourAllViews { get; set; } = true;
        public bool SettingsManagerIsShowGuideTourOnBaseFeaturesViews { get; set; } = true;
        public bool SettingsManagerIsShowGuideTourOnPremiumFeaturesViews { get; set; } = true;
    }
}
