/*
 * Holds one attribute value whose JSON shape varies, so it is read as dynamic.
 */
namespace Awesome.Iiko.SailPlayClients.Models
{
    public class UserAttribute
    {
        [Newtonsoft.Json.JsonProperty("value")]
        public dynamic Value { get; set; }
    }
}
