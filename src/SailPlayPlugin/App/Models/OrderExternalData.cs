/*
 * Generic wrapper whose payload serializes under the JSON property "data".
 */
using Newtonsoft.Json;

namespace SailPlayPlugin.App.Models
{
    public class OrderExternalData<T>
    {
        [JsonProperty("data")]
        public T Data { get; set; }
    }
}
