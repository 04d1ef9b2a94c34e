/*
 * Shared id and name pair, mapped to the JSON keys id and name.
 */
using Newtonsoft.Json;

namespace Awesome.Iiko.SailPlayClients.Base
{
    public class BaseSailPlayModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
