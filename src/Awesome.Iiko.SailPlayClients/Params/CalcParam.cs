using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Awesome.Iiko.SailPlayClients.Params
{
    /// <summary>
    /// https://sailplay.ru/ru/docs/api/v2/purchases-calc/
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CalcParam
    {
        /// <summary>
        /// Телефон покупателя в международном формате
        /// </summary>
        [EnumMember(Value = "user_phone")]
        UserPhone,
        /// <summary>
        /// Внешний идентификатор пользователя
        /// </summary>
        [EnumMember(Value = "origin_user_id")]
        OriginUserId,
        /// <summary>
        /// Корзина покупки (в формате JSON)
        /// </summary>
        [EnumMember(Value = "cart")]
        Cart,
        /// <summary>
        /// Список введенных промокодов
        /// </summary>
        [EnumMember(Value = "promocodes")]
        Promocodes,
        /// <summary>
        /// Список номеров карт клиентов, необходимых для добавления в чек
        /// </summary>
        [EnumMember(Value = "card_numbers")]
        CardNumbers,
        /// <summary>
        /// Параметр для вывода подробной информации о результатах расчета
        /// </summary>
        [EnumMember(Value = "verbose")]
        Verbose
    }
}
