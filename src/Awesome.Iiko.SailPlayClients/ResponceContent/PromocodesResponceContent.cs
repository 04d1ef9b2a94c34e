/*
 * Response body carrying a read-only list of Promocode entries from the promocodes key.
 */
using Awesome.Iiko.SailPlayClients.Base;
using Awesome.Iiko.SailPlayClients.Models;
using System.Collections.ObjectModel;

namespace Awesome.Iiko.SailPlayClients.ResponceContent
{
    public class PromocodesResponceContent : BaseSailPlayResponceContent
    {
        [Newtonsoft.Json.JsonProperty("promocodes")]
        public ReadOnlyCollection<Promocode> Promocodes { get; set; }
    }
}
