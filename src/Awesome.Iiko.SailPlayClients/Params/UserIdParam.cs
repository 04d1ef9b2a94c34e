/*
 * The two ways to identify a user in a request, serialized as user_phone or origin_user_id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Awesome.Iiko.SailPlayClients.Params
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UserIdParam
    {
        // Телефон пользователя
        [EnumMember(Value = "user_phone")]
        UserPhone,
        // Внешний индентификатор пользователя
        [EnumMember(Value = "origin_user_id")]
        OriginUserId
    }
}
