/*
 * The room-to-door renumbering settings that RDRSettingsPersistanceSchema keeps in the project as
 * JSON: how duplicate marks are suffixed, which steps and linked data the tool shows, and whether
 * auto-apply is skipped, for everyone or per user name.
 */
using System.Collections.Generic;
using System.Windows;

namespace SyvoVex.Models
{
    public class RDRSettings
    {
        public bool DisplayLinkedModelsData { get; set; }
        public bool ShowIncrementerForSingleDoor { get; set; }
        public bool ShowRoomsToExcludeStep { get; set; }
        public bool IsShowRoomsToExcludeStepEnabled { get; set; }
        public Visibility ExcludeRoomsSettingVisibility { get; set; }
        public bool IgnoreAutoApply { get; set; }
        public Dictionary<string, bool> IgnoreAutoApplyForUser { get; set; } = new Dictionary<string, bool>();
        public string DuplicateValuesString { get; set; }
        public bool AutoAppendDuplicateString { get; set; }
        public IncrementingType DuplicateIncrementingType { get; set; }

        public static RDRSettings GetDefaults()
        {
            return new RDRSettings
            {
                ShowRoomsToExcludeStep = true,
                IsShowRoomsToExcludeStepEnabled = true,
                ExcludeRoomsSettingVisibility = Visibility.Visible,
                DuplicateValuesString = "-",
                AutoAppendDuplicateString = true,
                DuplicateIncrementingType = IncrementingType.Alphabetic,
            };
        }
    }
}
