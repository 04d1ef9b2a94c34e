using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Awesome.Iiko.SailPlayClients.Params
{
    /// <summary>
    /// https://sailplay.ru/ru/docs/api/v2/user-merge/
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FromUserParam
    {
        /// <summary>
        /// Телефон, с которого будет происходить объединение
        /// </summary>
        [EnumMember(Value = "from_phone")]
        FromPhone,
        /// <summary>
        /// origin_user_id, с которого будет происходить объединение
        /// </summary>
        [EnumMember(Value = "from_oid")]
        FromOid
    }
}
