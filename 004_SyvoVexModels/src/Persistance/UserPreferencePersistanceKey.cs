/*
 * Identifies whose stored preferences a record belongs to: one shared offline key, or an online
 * key scoped to a user and a project. SameKey decides whether two keys address the same record.
 * UserPreferenceKeyConverter rebuilds the right concrete key from JSON by reading its "type"
 * property first.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SyvoVex.Models.Persistance
{
    public class OfflineUserPreferencePersistanceKey : IUserPreferencePersistanceKey
    {
        public string Type => "Offline";

        public bool SameKey(IUserPreferencePersistanceKey otherKey)
        {
            // All offline keys match each other, because only the fixed Type is compared.
            return otherKey is OfflineUserPreferencePersistanceKey onlinePref && Type == onlinePref.Type;
        }
    }

    public class OnlineUserPreferencePersistanceKey : IUserPreferencePersistanceKey
    {
        public string Type => "Online";

        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("project_id")]
        public long ProjectId { get; set; }

        /// <summary>
        /// Lets the converter create an empty key before filling it from JSON.
        /// </summary>
        public OnlineUserPreferencePersistanceKey()
        {
        }

        public OnlineUserPreferencePersistanceKey(string userId, long projectId)
        {
            UserId = userId;
            ProjectId = projectId;
        }

        public bool SameKey(IUserPreferencePersistanceKey otherKey)
        {
            // Matches only another online key with the same project id and the same user id,
            // compared as an ordinal, case-sensitive string; ("u1", 5) against ("u1", 6) returns
            // false.
            return otherKey is OnlineUserPreferencePersistanceKey onlinePref && Type == onlinePref.Type && UserId == onlinePref.UserId && ProjectId == onlinePref.ProjectId;
        }
    }

    public class UserPreferenceKeyConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Also true for the interface type itself, so properties declared as
            // IUserPreferencePersistanceKey are routed here.
            return typeof(IUserPreferencePersistanceKey).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jsonObject = JObject.Load(reader);
            // The "type" value picks the concrete class; a missing or unrecognised value throws
            // instead of returning null.
            var type = jsonObject["type"]?.ToString();

            IUserPreferencePersistanceKey key;
            switch (type)
            {
                case "Online":
                    key = new OnlineUserPreferencePersistanceKey();
                    break;
                case "Offline":
                    key = new OfflineUserPreferencePersistanceKey();
                    break;
                default:
                    throw new JsonSerializationException($"Unknown type: {type}");
            }

            // Populate fills the new key from the buffered object. Type is read-only, so it comes
            // from the class chosen above and not from the JSON.
            serializer.Populate(jsonObject.CreateReader(), key);

            return key;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
