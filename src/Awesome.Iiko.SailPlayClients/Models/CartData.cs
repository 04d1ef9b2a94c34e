/*
 * Describes the cart the service returns after pricing a purchase: price and points totals, the
 * maximum discount points, per-position results and text blocks tied to marketing actions.
 * ExtraPoints wraps the single points delta object nested inside it.
 */
using Awesome.Iiko.SailPlayClients.Base;
using System.Collections.ObjectModel;

namespace Awesome.Iiko.SailPlayClients.Models
{
    public class CartData : BaseSailPlayModel
    {
        [Newtonsoft.Json.JsonProperty("positions_count")]
        public int PositionsCount { get; set; }

        [Newtonsoft.Json.JsonProperty("extra_points")]
        public ExtraPoints ExtraPoints { get; set; }

        [Newtonsoft.Json.JsonProperty("total_points")]
        public int TotalPoints { get; set; }

        [Newtonsoft.Json.JsonProperty("text_blocks")]
        public ReadOnlyCollection<PurchaseCartTextBlock> TextBlocks { get; set; }

        [Newtonsoft.Json.JsonProperty("total_price")]
        public decimal TotalPrice { get; set; }

        [Newtonsoft.Json.JsonProperty("total_discount_points_max_for_user")]
        public int TotalDiscountPointsMaxForUser { get; set; }

        /// <summary>
        /// With no JsonProperty name, Json.NET binds this by the property name itself, matching a
        /// "positions" key case-insensitively when reading.
        /// </summary>
        public ReadOnlyCollection<PurchaseCartPosition> Positions { get; set; }

        [Newtonsoft.Json.JsonProperty("total_discount_points_max")]
        public int TotalDiscountPointsMax { get; set; }
    }

    public class ExtraPoints
    {
        [Newtonsoft.Json.JsonProperty("points_delta")]
        public decimal PointsDelta { get; set; }
    }
}
