/*
 * Response body with marketing action balances, read from the marketing_actions_info key into a
 * read-only list of MarketingAction.
 */
using Awesome.Iiko.SailPlayClients.Base;
using Awesome.Iiko.SailPlayClients.Models;
using System.Collections.ObjectModel;

namespace Awesome.Iiko.SailPlayClients.ResponceContent
{
    public class ActionsBalanceResponceContent : BaseSailPlayResponceContent
    {
        [Newtonsoft.Json.JsonProperty("marketing_actions_info")]
        public ReadOnlyCollection<MarketingAction> MarketingActionInfo { get; set; }
    }
}
