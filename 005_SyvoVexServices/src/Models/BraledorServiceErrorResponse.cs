/*
 * Json.NET model that maps an error body's "message" field to Message.
 */
using Newtonsoft.Json;

namespace SyvoVex.Services.Models
{
    public class BraledorServiceErrorResponse
    {
        [JsonProperty("message")]
        public string Message { get; set; }
    }

}
