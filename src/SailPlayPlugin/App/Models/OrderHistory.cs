/*
 * Plain record of a past order, with date, time, number and price kept as strings.
 */
namespace SailPlayPlugin.App.Models
{
    public class OrderHistory {
        public int Id { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string OrderNum { get; set; }
        public string OrderPrice { get; set; }
    }
}
