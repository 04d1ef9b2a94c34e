/*
 * Data holder for a privilege: its description, a count and a count prefix.
 */
namespace SailPlayPlugin.App.Models
{
    public class PrivilegeItem {
        public string Description { get; set; }
        public string CountPrefix { get; set; }
        public int Count { get; set; }
    }
}
