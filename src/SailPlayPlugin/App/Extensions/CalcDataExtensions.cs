/*
 * Flattens the rewards of every possible marketing action in a calc response into one lazily
 * evaluated sequence, drops null rewards, and gives an empty sequence when the response or its
 * action list is null.
 */
using System.Collections.Generic;
using System.Linq;
using Awesome.Iiko.SailPlayClients.Models;
using Awesome.Iiko.SailPlayClients.ResponceContent;

namespace SailPlayPlugin.App.Extensions
{
    public static class CalcDataExtensions
    {
        public static IEnumerable<Reward> GetGiftProducts(this CalcResponceContent calcData)
        {
            if (calcData == null || calcData.PossibleMarketingActions == null)
            {
                return Enumerable.Empty<Reward>();
            }
            return calcData.PossibleMarketingActions
                .SelectMany(item => item.Rewards)
                .Where(item => item != null);
        }
    }
}
