/*
 * Display row for one loyalty points history entry. Its two string properties turn nullable point
 * values into text with an " б." suffix, or an empty string when the value is unset.
 */
using System;

namespace SailPlayPlugin.App.Models
{
    public class PointsHistory {
        public int Id { get; set; }
        public DateTime? DateTime { get; set; }
        public string Name { get; set; }
        public string Action { get; set; }
        public string OrderNum { get; set; }
        public int? DeltaPoints { get; set; }

        public string DeltaPointsString { get {
                if (!this.DeltaPoints.HasValue)
                {
                    return string.Empty;
                }
                // Format 0 prints the whole number, so 15 gives "15 б." and -20 gives "-20 б.".
                return $"{this.DeltaPoints:0} б.";
            }
        }

        public string Title { get; set; }
        public string Description { get; set; }

        public int? CurrentPointBalance { get; set; }

        public string CurrentPointBalanceString
        {
            get
            {
                if (!this.CurrentPointBalance.HasValue)
                {
                    return string.Empty;
                }
                return $"{this.CurrentPointBalance:0} б.";
            }
        }
    }
}
