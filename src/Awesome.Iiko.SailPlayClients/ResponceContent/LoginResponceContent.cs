/*
 * Login response holding the token returned by the service and an enabled flag.
 */
using Awesome.Iiko.SailPlayClients.Base;

namespace Awesome.Iiko.SailPlayClients.ResponceContent
{
    public class LoginResponceContent: BaseSailPlayResponceContent
    {
        [Newtonsoft.Json.JsonProperty("token")]
        public string Token { get; set; }

        [Newtonsoft.Json.JsonProperty("enabled")]
        public bool Enabled { get; set; }
    }
}
