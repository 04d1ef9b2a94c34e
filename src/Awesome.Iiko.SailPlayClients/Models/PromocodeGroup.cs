/*
 * The group a promocode belongs to, with numeric status and type codes plus flags for being
 * enabled and applying items once; the C# flag names add an Is prefix to their JSON keys.
 */
using Awesome.Iiko.SailPlayClients.Base;
using System;

namespace Awesome.Iiko.SailPlayClients.Models
{
    public class PromocodeGroup : BaseSailPlayModel
    {
        [Newtonsoft.Json.JsonProperty("status")]
        public int Status { get; set; }

        [Newtonsoft.Json.JsonProperty("apply_items_once")]
        public bool IsApplyItemsOnce { get; set; }

        [Newtonsoft.Json.JsonProperty("enabled")]
        public bool IsEnabled { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public int Type { get; set; }
    }
}
