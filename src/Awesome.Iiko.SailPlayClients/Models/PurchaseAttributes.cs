/*
 * Extra attributes of a purchase: payment and delivery type, open and close times, cashier and
 * waiter ids, the points balance before the purchase, and a not_discount value.
 */
using System;

namespace Awesome.Iiko.SailPlayClients.Models
{
    public class PurchaseAttributes
    {
        [Newtonsoft.Json.JsonProperty("payment_type")]
        public string PaymentType { get; set; }

        [Newtonsoft.Json.JsonProperty("delivery_type")]
        public string DeliveryType { get; set; }

        [Newtonsoft.Json.JsonProperty("open_date_time")]
        public DateTime OpenDateTime { get; set; }

        [Newtonsoft.Json.JsonProperty("close_date_time")]
        public DateTime? CloseDateTime { get; set; }

        [Newtonsoft.Json.JsonProperty("cashier_id")]
        public Guid? CashierId { get; set; }

        [Newtonsoft.Json.JsonProperty("waiter_id")]
        public Guid? WaiterId { get; set; }

        [Newtonsoft.Json.JsonProperty("before_total_points")]
        public int? BeforeTotalPoints { get; set; }

        /// <summary>
        /// Left out of serialized JSON when null, unlike the other nullable members here, which
        /// Json.NET writes as explicit nulls.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("not_discount", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string NotDiscount { get; set; }
    }
}
