namespace Awesome.Iiko.SailPlayClients.Models
{
    /// <summary>
    /// A user's points balance split into total, confirmed, unconfirmed, spent and spent extra, all
    /// ints that stay 0 when a key is absent.
    /// </summary>
    public class UserPoints
    {
        [Newtonsoft.Json.JsonProperty("spent_extra")]
        public int SpentExtra { get; set; }

        [Newtonsoft.Json.JsonProperty("confirmed")]
        public int Confirmed { get; set; }

        [Newtonsoft.Json.JsonProperty("total")]
        public int Total { get; set; }

        [Newtonsoft.Json.JsonProperty("spent")]
        public int Spent { get; set; }

        [Newtonsoft.Json.JsonProperty("unconfirmed")]
        public int Unconfirmed { get; set; }
    }
}
