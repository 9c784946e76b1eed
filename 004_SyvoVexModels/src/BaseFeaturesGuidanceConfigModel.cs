/*
 * User flags for which feature guidance to show. Each starts true, so a new instance, or JSON that
 * omits a flag, shows that guidance.
 */
using Newtonsoft.Json;
using System.Windows.Media.Effects;

namespace SyvoVex.Models
{
    public class BaseFeaturesGuidanceConfigModel
    {
        public bool ShowAllFeaturesGuidance { get; set; } = true;
        public bool ShowSendGuidance { get; set; } = true;
        public bool ShowRetrieveGuidance { get; set; } = true;
        public bool ShowRdrGuidance { get; set; } = true;
        public bool ShowExportGuidance { get; set; } = true;
    }
}
