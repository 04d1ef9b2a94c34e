/*
 * The cart part of a purchase response, using the same four keys as CalcResponceContent: applied
 * and possible marketing actions, the cart data and recommendation strings, but without the
 * response base class.
 */
using Awesome.Iiko.SailPlayClients.Base;
using System.Collections.ObjectModel;

namespace Awesome.Iiko.SailPlayClients.Models
{
    public class PurchaseCart
    {
        [Newtonsoft.Json.JsonProperty("marketing_actions_applied")]
        public ReadOnlyCollection<MarketingAction> MarketingActionsApplied { get; set; }

        [Newtonsoft.Json.JsonProperty("possible_marketing_actions")]
        public ReadOnlyCollection<MarketingAction> PossibleMarketingActions { get; set; }

        [Newtonsoft.Json.JsonProperty("cart")]
        public CartData Cart { get; set; }

        [Newtonsoft.Json.JsonProperty("recommendations")]
        public ReadOnlyCollection<string> Recommendations { get; set; }
    }

}
