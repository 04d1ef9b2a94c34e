/*
 * Deserializes JSON with Json.NET; null, empty or whitespace input yields default(T) without
 * parsing.
 */
using Newtonsoft.Json;

namespace SailPlayPlugin.App.Extensions
{
    public static class StringExtensions
    {
        public static T GetObjectFromJson<T>(this string json)
        {
            return string.IsNullOrWhiteSpace(json) ? default : JsonConvert.DeserializeObject<T>(json);
        }
    }
}
