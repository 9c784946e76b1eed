/*
 * A key whose Type serializes as "type" and which SameKey compares.
 */
using Newtonsoft.Json;

namespace SyvoVex.Models.Persistance;

public interface IUserPreferencePersistanceKey
{
    [JsonProperty("type")]
    string Type { get; }
    bool SameKey(IUserPreferencePersistanceKey otherKey);
}
