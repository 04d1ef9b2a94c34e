/*
 * One line of a priced cart: its number, product and category, quantity, price before and after
 * discount, points rate, points earned, and the points spent on it as discount with their maximum;
 * employee_id is kept as a string.
 */
namespace Awesome.Iiko.SailPlayClients.Models
{
    public class PurchaseCartPosition
    {
        /// <summary>
        /// Has its own positions_count key, the same name CartData uses for the whole cart.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("positions_count")]
        public int PositionsCount { get; set; }

        [Newtonsoft.Json.JsonProperty("category")]
        public PositionCategory Category { get; set; }

        [Newtonsoft.Json.JsonProperty("product")]
        public PositionProduct Product { get; set; }

        [Newtonsoft.Json.JsonProperty("employee_id")]
        public string EmployeeId { get; set; }

        /// <summary>
        /// DiscountPointsMax and DiscountPoints are decimals here, while CartData holds its points
        /// totals as ints.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("discount_points_max")]
        public decimal DiscountPointsMax { get; set; }

        [Newtonsoft.Json.JsonProperty("price")]
        public decimal Price { get; set; }

        [Newtonsoft.Json.JsonProperty("new_price")]
        public decimal NewPrice { get; set; }

        [Newtonsoft.Json.JsonProperty("num")]
        public int Num { get; set; }

        [Newtonsoft.Json.JsonProperty("quantity")]
        public decimal Quantity { get; set; }

        [Newtonsoft.Json.JsonProperty("points_rate")]
        public decimal PointsRate { get; set; }

        [Newtonsoft.Json.JsonProperty("discount_points")]
        public decimal DiscountPoints { get; set; }

        [Newtonsoft.Json.JsonProperty("points")]
        public decimal Points { get; set; }
    }
}
