/*
 * Response to a purchase call: the purchase record as PurchaseData and the priced cart as
 * PurchaseCart.
 */
using Awesome.Iiko.SailPlayClients.Base;
using Awesome.Iiko.SailPlayClients.Models;

namespace Awesome.Iiko.SailPlayClients.ResponceContent
{
    public class PurchaseResponceContent : BaseSailPlayResponceContent
    {
        [Newtonsoft.Json.JsonProperty("purchase")]
        public PurchaseData Purchase { get; set; }

        [Newtonsoft.Json.JsonProperty("cart")]
        public PurchaseCart Cart { get; set; }

    }
}
