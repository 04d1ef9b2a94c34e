namespace Awesome.Iiko.SailPlayClients.Models
{
    /// <summary>
    /// Id is never serialized.
    /// </summary>
    public class Product
    {
        [Newtonsoft.Json.JsonProperty("sku")]
        public string Sku { get; set; }

        [Newtonsoft.Json.JsonProperty("price")]
        public decimal Price { get; set; }

        [Newtonsoft.Json.JsonProperty("quantity")]
        public decimal Quantity { get; set; }

        /// <summary>
        /// Unlike min_price, this key is written as null when unset.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("discount_points")]
        public decimal? DiscountPoints { get; set; }

        /// <summary>
        /// Left out of the JSON when null, so the key is never sent as null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("min_price", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public decimal? MinPrice { get; set; }

        /// <summary>
        /// Идентификатор, реализуемый с помощью параметра, который используется при отправке одного чека на начисления и списание баллов. Необходим для указания связей между позициями в составе чека, в случае если продаются модификаторы, комбинации и тд.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int? ParentPositionNum { get; set; }
        /// <summary>
        /// Sent as a string and left out when ParentPositionNum is null; for example, 3 is sent as
        /// "3".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("parent_position_num", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ParentPositionNumStr => ParentPositionNum?.ToString();

        /// <summary>
        /// Метка позиции как модификатора.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool? IsModifer { get; set; }
        /// <summary>
        /// Sent as "1" for true and "0" for false, and left out of the JSON when IsModifer is null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("is_modifer", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string IsModiferStr => IsModifer == true ? "1" : (IsModifer==null?null: "0");

        
        /// <summary>
        /// Порядковый номер строки с товарной позицией, начиная с 1 (устанавливается Сейлпей).
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int Id { get; set; }
    }
}
