/*
 * Response status, read from and written as the JSON strings ok and error.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Awesome.Iiko.SailPlayClients.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ResponceStatus
    {
        [EnumMember(Value = "ok")]
        Ok = 0,
        [EnumMember(Value = "error")]
        Error = 1
    }
}
