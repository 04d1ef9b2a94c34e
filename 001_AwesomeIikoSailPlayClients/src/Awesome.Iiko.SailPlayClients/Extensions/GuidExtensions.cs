using System;

namespace Awesome.Iiko.SailPlayClients.Extensions
{
    public static class GuidExtensions
    {
        public static int ToInt32(this Guid value)
        {
            return Math.Abs(value.GetHashCode());
        }
    }
}
