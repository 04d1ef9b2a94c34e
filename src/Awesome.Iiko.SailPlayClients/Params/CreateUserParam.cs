using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Awesome.Iiko.SailPlayClients.Params
{
    /// <summary>
    /// https://sailplay.ru/ru/docs/api/v2/users-add/
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CreateUserParam
    {
        /// <summary>
        /// Sex (male-female)
        /// </summary>
        [EnumMember(Value = "sex")]
        Sex,
        /// <summary>
        /// First name
        /// </summary>
        [EnumMember(Value = "first_name")]
        FirstName,
        /// <summary>
        /// Last name
        /// </summary>
        [EnumMember(Value = "last_name")]
        LastName,
        /// <summary>
        /// Middle name
        /// </summary>
        [EnumMember(Value = "middle_name")]
        MiddleName,
        /// <summary>
        /// Birth date
        /// </summary>
        [EnumMember(Value = "birth_date")]
        BirthDate
    }
}
