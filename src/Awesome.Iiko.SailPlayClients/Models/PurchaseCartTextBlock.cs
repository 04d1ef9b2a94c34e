/*
 * A text value shown with the cart, together with the marketing action it belongs to.
 */
namespace Awesome.Iiko.SailPlayClients.Models
{
    public class PurchaseCartTextBlock
    {
        [Newtonsoft.Json.JsonProperty("marketing_action")]
        public MarketingAction MarketingAction { get; set; }

        [Newtonsoft.Json.JsonProperty("value")]
        public string Value { get; set; }
    }
}
