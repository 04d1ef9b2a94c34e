/*
 * Two values; None is zero, so it is the default.
 */
namespace SailPlayPlugin.App.Models
{
    public enum PaymentType
    {
        None,
        Combined
    }
}
