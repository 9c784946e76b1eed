/*
 * Send choices saved as JSON: selected schedules, sheet ids, sheet-set names and added files. The
 * snake_case JsonProperty names fix the stored keys, and a list absent from the JSON stays null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SyvoVex.Models.Send
{
    public class SendPreferencesModel
    {
        [JsonProperty("selected_schedules")]
        public List<string> SelectedSchedules { get; set; }
        [JsonProperty("selected_sheets")]
        public List<string> SelectedSheetIds { get; set; }
        [JsonProperty("sheet_set_names")]
        public List<string> SheetSetNames { get; set; }
        [JsonProperty("added_files")]
        public List<FileViewModel> AddedFiles { get; set; }
    }
}
