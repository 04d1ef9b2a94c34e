/*
 * A promocode as listed in PromocodesResponceContent: its number and order, whether it can be
 * applied, the marketing actions it triggers or could trigger, usage counters, state flags and the
 * group it belongs to.
 */
using System.Collections.ObjectModel;

namespace Awesome.Iiko.SailPlayClients.Models
{
    public class Promocode
    {
        [Newtonsoft.Json.JsonProperty("can_be_applied")]
        public bool CanBeApplied { get; set; }

        [Newtonsoft.Json.JsonProperty("number")]
        public string Number { get; set; }

        [Newtonsoft.Json.JsonProperty("order_num")]
        public string OrderNum { get; set; }

        [Newtonsoft.Json.JsonProperty("possible_marketing_action")]
        public ReadOnlyCollection<MarketingAction> PossibleMarketingAction { get; set; }

        [Newtonsoft.Json.JsonProperty("marketing_action")]
        public ReadOnlyCollection<MarketingAction> MarketingAction { get; set; }

        /// <summary>
        /// The three counters come from distinct keys (receipted_count, applied_count,
        /// applied_times) and are plain ints that stay 0 when a key is absent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("receipted_count")]
        public int ReceiptedCount { get; set; }

        [Newtonsoft.Json.JsonProperty("applied_count")]
        public int AppliedCount { get; set; }

        [Newtonsoft.Json.JsonProperty("applied_times")]
        public int AppliedTimes { get; set; }

        [Newtonsoft.Json.JsonProperty("is_expired")]
        public bool IsExpired { get; set; }

        [Newtonsoft.Json.JsonProperty("is_referral")]
        public bool IsReferral { get; set; }

        [Newtonsoft.Json.JsonProperty("is_published")]
        public bool IsPublished { get; set; }

        /// <summary>
        /// Read as a nested object; it stays null when the group key is missing.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("group")]
        public PromocodeGroup Group { get; set; }
    }
}
