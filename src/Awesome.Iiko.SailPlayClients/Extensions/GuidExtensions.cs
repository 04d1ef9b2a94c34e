/*
 * Derives a non-negative int from a Guid's hash code.
 */
using System;

namespace Awesome.Iiko.SailPlayClients.Extensions
{
    public static class GuidExtensions
    {
        public static int ToInt32(this Guid value)
        {
            int hashCode = value.GetHashCode();
            // Math.Abs throws OverflowException on int.MinValue, so that one value is mapped to
            // int.MaxValue instead.
            return hashCode == int.MinValue ? int.MaxValue : Math.Abs(hashCode);
        }
    }
}
