/*
 * Response body listing marketing actions under the marketing_actions key, each read as a
 * MarketingAction.
 */
using Awesome.Iiko.SailPlayClients.Base;
using Awesome.Iiko.SailPlayClients.Models;
using System.Collections.ObjectModel;

namespace Awesome.Iiko.SailPlayClients.ResponceContent
{
    public class MarketingActionsResponceContent : BaseSailPlayResponceContent
    {
        [Newtonsoft.Json.JsonProperty("marketing_actions")]
        public ReadOnlyCollection<MarketingAction> MarketingActions { get; set; }

    }
}
