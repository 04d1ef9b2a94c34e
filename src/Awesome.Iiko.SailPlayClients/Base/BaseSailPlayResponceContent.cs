/*
 * Common status and message of a response body; status is read from the strings ok or error.
 */
using Awesome.Iiko.SailPlayClients.Enums;
using Newtonsoft.Json;

namespace Awesome.Iiko.SailPlayClients.Base
{
    public class BaseSailPlayResponceContent
    {
        [JsonProperty("status")]
        public ResponceStatus Status { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
