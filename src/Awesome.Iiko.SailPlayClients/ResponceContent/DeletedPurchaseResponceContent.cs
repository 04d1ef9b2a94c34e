/*
 * Response to a purchase deletion, giving back the purchase id and order number as strings.
 */
using Awesome.Iiko.SailPlayClients.Base;

namespace Awesome.Iiko.SailPlayClients.ResponceContent
{
    public class DeletedPurchaseResponceContent: BaseSailPlayResponceContent
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("order_num")]
        public string OrderNum { get; set; }
    }
}
