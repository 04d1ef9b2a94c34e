using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Awesome.Iiko.SailPlayClients.Params
{
    /// <summary>
    /// https://sailplay.ru/ru/docs/api/v2/purchases-create/
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CreatePurchaseParam
    {
        /// <summary>
        /// Номер чека в вашем торговом зале
        /// </summary>
        [EnumMember(Value = "order_num")]
        OrderNum,
        /// <summary>
        /// Корзина покупки (в формате JSON)
        /// </summary>
        [EnumMember(Value = "cart")]
        Cart,
        /// <summary>
        /// Номер чека для получения данных из метода purchases/calc
        /// </summary>
        [EnumMember(Value = "cart_id")]
        CartId,
        /// <summary>
        /// Список введенных промокодов
        /// </summary>
        [EnumMember(Value = "promocodes")]
        Promocodes,
        /// <summary>
        /// Количество баллов, списываемых в счет скидки по чеку
        /// </summary>
        [EnumMember(Value = "discount_points_writeoff")]
        DiscountPointsWriteoff,
        /// <summary>
        /// Флаг
        /// </summary>
        [EnumMember(Value = "force_complete")]
        ForceComplete,
        /// <summary>
        /// Данные транзакции
        /// </summary>
        [EnumMember(Value = "attrs")]
        Attrs,
        /// <summary>
        /// Параметр для вывода подробной информации о результатах
        /// </summary>
        [EnumMember(Value = "verbose")]
        Verbose
    }
}
