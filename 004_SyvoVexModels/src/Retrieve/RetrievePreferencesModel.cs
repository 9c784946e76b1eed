/*
 * Retrieve choices saved as JSON under snake_case keys: a hardware set parameter id that defaults
 * to -1, and selected field ids that start empty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SyvoVex.Models.Retrieve
{
    public class RetrievePreferencesModel
    {
        [JsonProperty("hardware_set_parameter_id")]
        public int HardwareSetParameterId { get; set; } = -1;
        [JsonProperty("selected_field_ids")]
        public List<int> SelectedFieldIds { get; set; } = new List<int>();
    }
}
