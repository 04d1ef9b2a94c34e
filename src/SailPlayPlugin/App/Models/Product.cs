/*
 * Small product model filled from the host assortment by Parse.
 */
using Resto.Front.Api.Data.Assortment;
using Serilog;
using System;

namespace SailPlayPlugin.App.Models
{
    public class Product
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public decimal Price { get; set; }

        public string Prefix { get; set; }

        /// <summary>
        /// Returns null when no product has the id or when the lookup throws, which is logged. A
        /// sale-restricted product gets the prefix "стоп-лист" and any other product an empty
        /// prefix. The Guid id is stored as a string.
        /// </summary>
        public static Product Parse(Guid productId)
        {
            try
            {
                IProduct product = PluginContext.Operations.TryGetProductById(productId);
                if (product != null)
                {
                    var prefix = PluginContext.Operations.IsProductSellingRestricted(product) ? "стоп-лист" : "";
                    return new Product
                    {
                        Id = product.Id.ToString(),
                        Name = product.Name,
                        Price = product.Price,
                        Prefix = prefix
                    };
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
            return null;
        }
    }
}
