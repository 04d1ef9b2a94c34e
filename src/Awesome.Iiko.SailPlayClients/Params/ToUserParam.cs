using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Awesome.Iiko.SailPlayClients.Params
{
    /// <summary>
    /// https://sailplay.ru/ru/docs/api/v2/user-merge/
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ToUserParam
    {
        /// <summary>
        /// Телефон, на который будет происходить объединение
        /// </summary>
        [EnumMember(Value = "to_phone")]
        ToPhone,
        /// <summary>
        /// origin_user_id, на который будет происходить объединение
        /// </summary>
        [EnumMember(Value = "to_oid")]
        ToOid
    }
}
