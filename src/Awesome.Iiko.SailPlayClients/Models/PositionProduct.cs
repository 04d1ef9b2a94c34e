/*
 * Names a cart position's product by SKU, on top of the shared base model.
 */
using Awesome.Iiko.SailPlayClients.Base;

namespace Awesome.Iiko.SailPlayClients.Models
{
    public class PositionProduct : BaseSailPlayModel
    {
        [Newtonsoft.Json.JsonProperty("sku")]
        public string Sku { get; set; }
    }
}
