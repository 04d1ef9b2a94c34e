/*
 * Builds a SailPlay cart from order items. GetCart walks the product items in order, and
 * AddPosition gives each one the next free number, so positions run 1, 2, 3 without gaps.
 */
using Awesome.Iiko.SailPlayClients.Models;
using Resto.Front.Api.Data.Orders;
using System.Collections.Generic;
using System.Linq;

namespace SailPlayPlugin.App.Extensions
{
    public static class OrderItemsExtensions
    {
        /// <summary>
        /// SailPlay cart: positions numbered from 1, sku is the iikoFront product id; a modifier follows its product.
        /// </summary>
        public static Dictionary<int, Product> GetCart(this IEnumerable<IOrderRootItem> items)
        {
            var cart = new Dictionary<int, Product>();

            // Root items that are not product items are skipped, and a null modifier list counts
            // as no modifiers.
            foreach (var item in items.OfType<IOrderProductItem>())
            {
                var parent = AddPosition(cart, item, null);

                foreach (var modifier in item.AssignedModifiers ?? Enumerable.Empty<IOrderModifierItem>())
                {
                    AddPosition(cart, modifier, parent);
                }
            }

            return cart;
        }

        private static int AddPosition(Dictionary<int, Product> cart, IOrderItem item, int? parentPositionNum)
        {
            // Example: product A with two modifiers, then product B, gives A = 1, its modifiers 2
            // and 3 with parent 1, and B = 4.
            var positionNum = cart.Count + 1;

            // IsModifer is null for products, not false; the price is the item's result sum.
            cart[positionNum] = new Product
            {
                Id = positionNum,
                Sku = item.Product.Id.ToString(),
                Price = item.ResultSum,
                Quantity = item.Amount,
                ParentPositionNum = parentPositionNum,
                IsModifer = parentPositionNum.HasValue ? true : null,
            };

            return positionNum;
        }
    }
}
