/*
 * Extension methods on an edit session that remove SailPlay-related changes from an order before
 * it is submitted again. ClearSailPlayPrefers deletes external payments of either SailPlay payment
 * type and then calls ClearingGiftsFromOrder, which deletes order items matching gift rewards from
 * the order's marketing-action calc data. Both return the same session so the calls chain. Nothing
 * is committed until SubmitChanges sends the session through an operation service with the plugin
 * credentials.
 */
using Awesome.Iiko.SailPlayClients.Models;
using Awesome.Iiko.SailPlayClients.ResponceContent;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Extensions;
using Serilog;
using System;
using System.Linq;

namespace SailPlayPlugin.App.Extensions
{
    public static class EditSessionExtensions
    {
        /// <summary>
        /// Falls back to PluginContext.Operations when no service is passed, so a caller that was
        /// handed its own IOperationService by an event can submit through that one instead.
        /// </summary>
        public static ISubmittedEntities SubmitChanges(this IEditSession editSession, IOperationService operationService = null)
        {
            if (operationService == null)
            {
                operationService = PluginContext.Operations;
            }

            return operationService.SubmitChanges(PluginContext.Credentials, editSession);
        }

        /// <summary>
        /// An item is deleted only when its product id equals a reward SKU, its amount is exactly 1
        /// and its price equals that reward's GiftPrice. For example, a reward with SKU X and
        /// GiftPrice 0 removes a single unit of X priced 0, but keeps two units of X or one unit at
        /// full price. With no calc data on the order, the session is returned unchanged.
        /// </summary>
        public static IEditSession ClearingGiftsFromOrder(this IEditSession editSession, IOrder order)
        {
            CalcResponceContent marketingActionData = order.GetMarketingActionCalcData();

            if (marketingActionData == null)
            {
                return editSession;
            }

            // Each reward becomes one pair per SKU, so a reward listing two SKUs is matched
            // against the order twice.
            marketingActionData.GetGiftProducts()
                .SelectMany(item => item.Skus.Select(sku => new { sku, item.GiftPrice }))
                .ToList()
                .ForEach(item =>
                {
                    // Errors are caught per SKU pair, so a failure for one SKU is logged and the
                    // remaining pairs are still processed.
                    try
                    {
                        // Walks a list copy of order.Items and considers only product items; other
                        // item kinds are left in place.
                        order.Items.ToList().ForEach(orderRootItem =>
                        {
                            if (orderRootItem is IOrderProductItem orderItem)
                            {
                                if (orderItem.Product.Id != item.sku)
                                {
                                    return;
                                }

                                if (orderItem.Amount != 1m)
                                {
                                    return;
                                }

                                if (orderItem.Price != item.GiftPrice)
                                {
                                    return;
                                }

                                editSession.DeleteOrderItem(order, orderRootItem);
                            }
                        });
                    }
                    catch (EntityNotFoundException ex)
                    {
                        Log.Warning("Продукт с id:{ProductId} не найден: {ErrorMessage}", item.sku, ex.Message);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Продукт с id:{ProductId} не удалось получить: {ErrorMessage}", item.sku, ex.Message);
                    }
                });

            return editSession;
        }

        public static IEditSession ClearSailPlayPrefers(this IEditSession editSession, IOrder order)
        {
            // When a type lookup returns null its id is null, and that compares unequal to any set
            // payment type id.
            var discountPaymentType = PluginContext.Operations.GetSailPlayDiscountPaymentType()?.Id;
            var paymentType = PluginContext.Operations.GetSailPlayPaymentType()?.Id;

            order.Payments.ToList().ForEach(item =>
            {
                // Only external payments are checked, so a non-external payment of a SailPlay type
                // stays on the order.
                if (item.IsExternal)
                {
                    if (discountPaymentType == item.Type.Id ||
                        paymentType == item.Type.Id)
                    {
                        editSession.DeleteExternalPaymentItem(item, order);
                    }
                }
            });

            // Gift removal is queued on the same session after the payment deletions, so one
            // submit commits both.
            return editSession.ClearingGiftsFromOrder(order);
        }
    }
}
