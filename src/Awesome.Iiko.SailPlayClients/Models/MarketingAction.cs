/*
 * A marketing action as the service reports it in carts, promocodes, balances and action lists: a
 * status code, messages for client and staff, rewards, free-form string attributes, an alias, an
 * end date and optional remaining limits.
 */
using Awesome.Iiko.SailPlayClients.Base;
using System;
using System.Collections.ObjectModel;

namespace Awesome.Iiko.SailPlayClients.Models
{
    public class MarketingAction: BaseSailPlayModel
    {
        [Newtonsoft.Json.JsonProperty("status")]
        public int Status { get; set; }

        [Newtonsoft.Json.JsonProperty("client_msg")]
        public string ClientMsg { get; set; }

        [Newtonsoft.Json.JsonProperty("service_msg")]
        public string ServiceMsg { get; set; }

        [Newtonsoft.Json.JsonProperty("rewards")]
        public ReadOnlyCollection<Reward> Rewards { get; set; }

        [Newtonsoft.Json.JsonProperty("attributes")]
        public ReadOnlyDictionary<string, string> Attributes { get; set; }

        [Newtonsoft.Json.JsonProperty("alias")]
        public string Alias { get; set; }

        /// <summary>
        /// Not nullable: a JSON null here makes Json.NET throw, and a missing key leaves
        /// default(DateTimeOffset).
        /// </summary>
        [Newtonsoft.Json.JsonProperty("till_date")]
        public DateTimeOffset TillDate { get; set; }

        /// <summary>
        /// The three remaining values are nullable, so an absent or null key leaves them null
        /// rather than zero, letting callers tell a missing value from 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("remaining_count")]
        public decimal? RemainingCount { get; set; }

        [Newtonsoft.Json.JsonProperty("remaining_quantity")]
        public decimal? RemainingQuantity { get; set; }

        [Newtonsoft.Json.JsonProperty("remaining_discount")]
        public decimal? RemainingDiscount { get; set; }
    }
}
