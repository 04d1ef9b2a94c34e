/*
 * A purchase record as returned in PurchaseResponceContent: order number, purchase and completion
 * dates, completion state and department, price, points delta, the user and public key it belongs
 * to, the clerk pin and its attributes.
 */
using Awesome.Iiko.SailPlayClients.Base;
using System;

namespace Awesome.Iiko.SailPlayClients.Models
{
    public class PurchaseData : BaseSailPlayModel
    {
        [Newtonsoft.Json.JsonProperty("is_completed")]
        public bool IsCompleted { get; set; }

        /// <summary>
        /// The department id is a string here, unlike the int in HistoryRow.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("store_department_id")]
        public string StoreDepartmentId { get; set; }

        /// <summary>
        /// CompletedDate is nullable while PurchaseDate is not, so a purchase that is not completed
        /// can carry no completion time.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("completed_date")]
        public DateTimeOffset? CompletedDate { get; set; }

        [Newtonsoft.Json.JsonProperty("attrs")]
        public PurchaseAttributes Attrs { get; set; }

        [Newtonsoft.Json.JsonProperty("order_num")]
        public string OrderNum { get; set; }

        [Newtonsoft.Json.JsonProperty("points_delta")]
        public decimal PointsDelta { get; set; }

        [Newtonsoft.Json.JsonProperty("public_key")]
        public string PublicKey { get; set; }

        [Newtonsoft.Json.JsonProperty("user_id")]
        public string UserId { get; set; }

        [Newtonsoft.Json.JsonProperty("purchase_date")]
        public DateTimeOffset PurchaseDate { get; set; }

        [Newtonsoft.Json.JsonProperty("clerk_pin")]
        public string ClerkPin { get; set; }

        [Newtonsoft.Json.JsonProperty("price")]
        public decimal Price { get; set; }
    }
}
