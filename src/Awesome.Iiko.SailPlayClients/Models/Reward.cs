/*
 * A reward given by a marketing action: its type string, gift price and the SKUs it covers, which
 * Json.NET must be able to parse as Guid values.
 */
using System;
using System.Collections.ObjectModel;

namespace Awesome.Iiko.SailPlayClients.Models
{
    public class Reward
    {
        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }

        [Newtonsoft.Json.JsonProperty("gift_price")]
        public decimal GiftPrice { get; set; }

        [Newtonsoft.Json.JsonProperty("skus")]
        public ReadOnlyCollection<Guid> Skus { get; set; }
    }
}
