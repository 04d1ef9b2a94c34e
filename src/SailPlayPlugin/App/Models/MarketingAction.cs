/*
 * Plain data holder for a marketing action's description text.
 */
namespace SailPlayPlugin.App.Models
{
    public class MarketingAction {
        public string Description { get; set; }
    }
}
