/*
 * Wraps Json.NET deserialization of a JSON string into a chosen type.
 */
using Newtonsoft.Json;

namespace BelneVio
{
    public static class JsonHelper
    {
        public static T JsonDeserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
