/*
 * One entry of a user's history as held in UserData.History: an action with its date, completion
 * flag, points change, order number, price, debited points and store department.
 */
using Awesome.Iiko.SailPlayClients.Base;
using System;

namespace Awesome.Iiko.SailPlayClients.Models
{
    public class HistoryRow : BaseSailPlayModel
    {
        [Newtonsoft.Json.JsonProperty("action")]
        public string Action { get; set; }

        [Newtonsoft.Json.JsonProperty("action_date")]
        public DateTimeOffset ActionDate { get; set; }

        [Newtonsoft.Json.JsonProperty("is_completed")]
        public bool IsCompleted { get; set; }

        [Newtonsoft.Json.JsonProperty("points_delta")]
        public int PointsDelta { get; set; }

        [Newtonsoft.Json.JsonProperty("order_num")]
        public string OrderNum { get; set; }

        [Newtonsoft.Json.JsonProperty("price")]
        public decimal Price { get; set; }

        [Newtonsoft.Json.JsonProperty("debited_points_delta")]
        public int DebitedPointsDelta { get; set; }

        /// <summary>
        /// Typed as int here, while PurchaseData and SailPlayConfig hold the department id as a
        /// string, so the values are not directly interchangeable.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("store_department_id")]
        public int StoreDepartmentId { get; set; }
    }
}
