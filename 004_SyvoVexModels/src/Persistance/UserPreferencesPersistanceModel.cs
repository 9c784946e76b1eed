/*
 * Maps one saved preference record to JSON names through Json.NET attributes. Advanced retrieve
 * preferences reuse the retrieve model type under their own JSON name.
 */
using System;
using Newtonsoft.Json;
using SyvoVex.Models.AdvRetrieve;
using SyvoVex.Models.Retrieve;
using SyvoVex.Models.Send;

namespace SyvoVex.Models.Persistance;

public class UserPreferencesPersistanceModel
{
    /// <summary>
    /// Json.NET cannot create an interface, so reading Key needs a converter or type-name handling.
    /// </summary>
    [JsonProperty("key")]
    public IUserPreferencePersistanceKey Key { get; set; }
        
    [JsonProperty("type")]
    public UserPreferencesType Type { get; set; }

    [JsonProperty("send_preferences")]
    public SendPreferencesModel SendPreferences { get; set; }

    [JsonProperty("retrieve_preferences")]
    public RetrievePreferencesModel RetrievePreferences { get; set; }

    [JsonProperty("adv_retrieve_preferences")]
    public RetrievePreferencesModel AdvancedRetrievePreferences { get; set; }
}
