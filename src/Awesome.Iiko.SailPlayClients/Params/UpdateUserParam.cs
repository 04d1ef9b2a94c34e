using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Awesome.Iiko.SailPlayClients.Params
{
    /// <summary>
    /// https://sailplay.ru/ru/docs/api/v2/users-update/
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UpdateUserParam
    {
        /// <summary>
        /// Пол - male/female
        /// </summary>
        [EnumMember(Value = "sex")]
        Sex,
        /// <summary>
        /// Имя
        /// </summary>
        [EnumMember(Value = "first_name")]
        FirstName,
        /// <summary>
        /// Фамилия
        /// </summary>
        [EnumMember(Value = "last_name")]
        LastName,
        /// <summary>
        /// Отчество
        /// </summary>
        [EnumMember(Value = "middle_name")]
        MiddleName,
        /// <summary>
        /// Дата рождения в формате date("Y-m-d")
        /// </summary>
        [EnumMember(Value = "birth_date")]
        BirthDate,

        /// <summary>
        /// Добавить телефон
        /// </summary>
        [EnumMember(Value = "add_phone")]
        AddPhone,
        /// <summary>
        /// Сменить телефон
        /// </summary>
        [EnumMember(Value = "new_phone")]
        NewPhone
    }
}
