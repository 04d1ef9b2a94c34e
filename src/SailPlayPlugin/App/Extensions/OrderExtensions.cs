/*
 * Static extension methods on IOrder that keep per-order loyalty state and exchange it with
 * SailPlay through PluginContext. Each piece of state (check-in data, calc result, promocode,
 * parent order, gift flags) is wrapped in OrderExternalData<T>, serialized to JSON and stored as
 * order external data under a fixed key, then read back by GetExternalData. Order edits go through
 * an edit session on an IOperationService. When the order is locked (EntityAlreadyInUseException),
 * SetExternalData, SetCheckinData and SetPromocodeData repeat the edit inside TryEditCurrentOrder.
 * ProcessingAddingGiftsToOrder and AddSailPlayDiscount act only on a calc result that
 * MarketingActionCalc has stored first.
 */
namespace SailPlayPlugin.App.Extensions
{
    using global::Awesome.Iiko.SailPlayClients.Enums;
    using global::Awesome.Iiko.SailPlayClients.Models;
    using global::Awesome.Iiko.SailPlayClients.Params;
    using global::Awesome.Iiko.SailPlayClients.ResponceContent;
    using global::Resto.Front.Api;
    using global::Resto.Front.Api.Data.Common;
    using global::Resto.Front.Api.Data.Orders;
    using global::Resto.Front.Api.Data.Organization;
    using global::Resto.Front.Api.Data.Payments;
    using global::Resto.Front.Api.Exceptions;
    using Newtonsoft.Json;
    using SailPlayPlugin.App.Helpers;
    using SailPlayPlugin.App.Models;
    using PluginContext = global::SailPlayPlugin.PluginContext;

    using global::Serilog;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class OrderExtensions
    {
        private const string CheckinDataKey = "CheckinData";
        private const string MarketingActionCalcDataKey = "MarketingActionCalcData";
        private const string PromocodesDataKey = "PromocodesData";
        private const string ParentOrderDataKey = "ParentOrderData";
        /// <summary>
        /// Format pattern filled with a position Guid, so each gift position gets its own external
        /// data key; PositionIsGift and SetPositionAsGift must build it the same way.
        /// </summary>
        private const string PositionAsGiftKey = "PositionAsGift:{0}";

        /// <summary>
        /// Sent as the Verbose parameter of both the Calc request and the CreatePurchase requests.
        /// </summary>
        private const int VerboseDefaultValue = 1;

        /// <summary>
        /// Re-reads the order by Id so that later edits and reads use its latest state. A null
        /// order is turned into Guid.Empty, and what GetOrderById does with that id is left to the
        /// operations service.
        /// </summary>
        public static IOrder GetCurrentVersion(this IOrder order)
        {
            return PluginContext.Operations.GetOrderById(order?.Id ?? Guid.Empty);
        }

        /// <summary>
        /// Wraps data in OrderExternalData&lt;T&gt;, serializes it to JSON and writes it under key
        /// in one edit session. It returns the re-read order, not the caller's instance, so callers
        /// should keep the returned value. operationService defaults to PluginContext.Operations,
        /// and retry controls whether a locked order gets one more attempt.
        /// </summary>
        public static IOrder SetExternalData<T>(this IOrder order, string key, T data, IOperationService operationService = null, bool retry = true)
        {
            if (order is null)
            {
                throw new InvalidOperationException("Заказ не найден в системе.");
            }

            OrderExternalData<T> externalDataCache = null;

            try
            {
                operationService = operationService ?? PluginContext.Operations;
                // The order is re-read before the edit session is built, so the session targets
                // the current version rather than the stale instance passed in.
                order = GetCurrentVersion(order);

                externalDataCache = new OrderExternalData<T>
                {
                    Data = data
                };

                var convertedData = externalDataCache.ToJson();

                var editSession = operationService.CreateEditSession();
                editSession.AddOrderExternalData(
                    key,
                    convertedData,
                    true,
                    order);

                editSession.SubmitChanges(operationService);

                Log.Information(
                    "Set external data to order {OrderNum}:{OrderId} key:{Key} data:{@Data}",
                    order.Number,
                    order.Id,
                    key,
                    externalDataCache);

                return order;
            }
            catch (EntityAlreadyInUseException)
            {
                // On a lock, the write is repeated once inside TryEditCurrentOrder with the
                // editor's own Operations and retry set to false. If that second attempt is also
                // locked, it only logs and does not recurse again.
                if (retry)
                {
                    PluginContext.Operations.TryEditCurrentOrder(current => order = SetExternalData(order, key, data, current.Operations, false));
                }
                else
                {
                    Log.Information(
                       "{ExceptionName}. External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}",
                       nameof(EntityAlreadyInUseException),
                       order.Number,
                       order.Id,
                       key,
                       externalDataCache);
                }

                // order holds the value the lambda assigned if the retry ran, otherwise the
                // version read before the lock.
                return order;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and rethrown. externalDataCache is still null in the
                // log when the failure happened before the wrapper was built, for example while
                // re-reading the order.
                Log.Error(
                    ex,
                    "External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}",
                    order.Number,
                    order.Id,
                    key,
                    externalDataCache,
                    ex.Message);

                throw;
            }
        }

        /// <summary>
        /// When the lookup yields null, the method falls back to an empty JSON object, so the
        /// result is whatever Data holds when no Data field is present. For a nullable T, such as
        /// bool? in PositionIsGift, that is null.
        /// </summary>
        public static T GetExternalData<T>(this IOrder order, string key)
        {
            var data = PluginContext.Operations.TryGetOrderExternalDataByKey(order, key) ?? "{}";
            return StringExtensions.GetObjectFromJson<OrderExternalData<T>>(data).Data;
        }

        /// <summary>
        /// Re-reads the order and sums every payment whose type is the SailPlay points type. The
        /// cast to int truncates toward zero, so points payments of 100.5 and 50.25 sum to 150.75
        /// and return 150. It throws when the order no longer exists.
        /// </summary>
        public static int GetSailPlayPointsCount(this IOrder order)
        {
            order = PluginContext.Operations.TryGetOrderById(order?.Id ?? Guid.Empty)
                ?? throw new InvalidOperationException("Заказ не найден в системе.");
            var pointsPaymentType = PluginContext.Operations.GetSailPlayPaymentType();

            var payment = order.Payments.Where(item => item.Type.Id == pointsPaymentType.Id).Sum(item => item.Sum);

            return (int)payment;
        }

        /// <summary>
        /// Same lookup as GetSailPlayPointsCount but over the SailPlay discount payment type, and
        /// the decimal sum is returned without truncation.
        /// </summary>
        public static decimal GetSailPlayDiscountPointsCount(this IOrder order)
        {
            order = PluginContext.Operations.TryGetOrderById(order?.Id ?? Guid.Empty)
                ?? throw new InvalidOperationException("Заказ не найден в системе.");
            var discountPaymentType = PluginContext.Operations.GetSailPlayDiscountPaymentType();

            var payment = order.Payments.Where(item => item.Type.Id == discountPaymentType.Id).Sum(item => item.Sum);

            return payment;
        }

        /// <summary>
        /// Reports the order to SailPlay as a purchase. With check-in data, the purchase is tied to
        /// the user's phone and the points write-off is the amount paid with the points payment
        /// type. Without check-in data, no user is sent and the write-off is 0. Errors are only
        /// logged, so the caller always gets the same order instance back.
        /// </summary>
        public static IOrder SendToSailPlay(this IOrder order)
        {
            if (order is null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            try
            {
                // Attributes are built once before the branch and shared by both requests.
                // Building them reads payments and check-in data again through
                // PluginContext.Operations.
                var purchaseAttributes = order.GetOrderAttributes();
                var checkinData = order.GetCheckinData();

                if (checkinData != null)
                {
                    PluginContext.PurchaseClient.CreatePurchase(
                        new Dictionary<CreatePurchaseParam, object>
                        {
                            [CreatePurchaseParam.OrderNum] = order.GetSailPlayOrderNum(),
                            [CreatePurchaseParam.Promocodes] = new[] { order.GetPromocodeData() },
                            [CreatePurchaseParam.DiscountPointsWriteoff] = order.GetSailPlayPointsCount(),
                            [CreatePurchaseParam.Cart] = order.Items.GetCart(),
                            [CreatePurchaseParam.Verbose] = VerboseDefaultValue,
                            [CreatePurchaseParam.Attrs] = purchaseAttributes
                        },
                        new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, checkinData.UserPhone));
                }
                else
                {
                    PluginContext.PurchaseClient.CreatePurchase(
                        new Dictionary<CreatePurchaseParam, object>
                        {
                            [CreatePurchaseParam.OrderNum] = order.GetSailPlayOrderNum(),
                            [CreatePurchaseParam.Promocodes] = new[] { order.GetPromocodeData() },
                            [CreatePurchaseParam.DiscountPointsWriteoff] = 0,
                            [CreatePurchaseParam.Cart] = order.Items.GetCart(),
                            [CreatePurchaseParam.Verbose] = VerboseDefaultValue,
                            [CreatePurchaseParam.Attrs] = purchaseAttributes
                        });
                }
            }
            catch (Exception ex)
            {
                Log.Error(
                    ex,
                    "При создании заказа {OrderNum}:{OrderId} в SailPlay произошла ошибка: {ErrorMessage}",
                    order.Number,
                    order.Id,
                    ex.Message);
            }

            return order;
        }

        /// <summary>
        /// Deletes by the same GetSailPlayOrderNum string that SendToSailPlay used, so both must
        /// produce identical numbers for the same order. Failures are logged, not thrown.
        /// </summary>
        public static IOrder DeleteFromSailPlay(this IOrder order)
        {
            if (order is null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            try
            {
                PluginContext.PurchaseClient.DeletePurchase(order.GetSailPlayOrderNum());
            }
            catch (Exception ex)
            {
                Log.Error(
                    ex,
                    "При удалении заказа {OrderNum}:{OrderId} из SailPlay произошла ошибка: {ErrorMessage}",
                    order.Number,
                    order.Id,
                    ex.Message);
            }

            return order;
        }

        /// <summary>
        /// Collects the purchase attributes sent with SendToSailPlay. NotDiscount is the string
        /// "true" when the SailPlay discount payments sum to zero or less, and null otherwise. For
        /// example, a discount payment of 50 leaves it null. BeforeTotalPoints comes from the
        /// stored check-in data and is null without it.
        /// </summary>
        public static PurchaseAttributes GetOrderAttributes(this IOrder order)
        {
            var checkinData = order.GetCheckinData();
            string notDiscount = null;

            if (order.GetSailPlayDiscountPointsCount() <= 0)
            {
                notDiscount = "true";
            }

            if (order != null)
            {
                return new PurchaseAttributes
                {
                    PaymentType = GetPaymentType(order),
                    DeliveryType = GetDeliveryType(order),
                    OpenDateTime = order.OpenTime,
                    CloseDateTime = order.CloseTime,
                    CashierId = order.Cashier?.Id,
                    WaiterId = order.Waiter?.Id,
                    BeforeTotalPoints = checkinData?.TotalPoints,
                    NotDiscount = notDiscount
                };
            }

            throw new ArgumentNullException(nameof(order));
        }

        /// <summary>
        /// Only delivery orders report their own service type. If reading OrderType or its service
        /// type throws, the method falls back to Delivery. Any other order is reported as Common.
        /// </summary>
        private static string GetDeliveryType(IOrder order)
        {
            switch (order)
            {
                case IDeliveryOrder _:
                    try
                    {
                        // The enum name is sent as text, so renaming OrderServiceTypes members
                        // changes what SailPlay receives.
                        var orderServiceType = order.OrderType.OrderServiceType;
                        return orderServiceType.ToString();
                    }
                    catch (Exception)
                    {
                        return OrderServiceTypes.Delivery.ToString();
                    }

                default:
                    return OrderServiceTypes.Common.ToString();
            }
        }

        /// <summary>
        /// Ignores both SailPlay payment types and groups the remaining payments by Kind. Cash plus
        /// card gives two kinds and returns Combined. Two cash payments give one kind and return
        /// that kind's name. Only SailPlay payments, or any exception, gives None.
        /// </summary>
        private static string GetPaymentType(IOrder order)
        {
            try
            {
                var discountPaymentType = PluginContext.Operations.GetSailPlayDiscountPaymentType();
                var pointsPaymentType = PluginContext.Operations.GetSailPlayPaymentType();

                var paymentTypes =
                    order.Payments
                        .Where(item => item.Type.Id != discountPaymentType.Id)
                        .Where(item => item.Type.Id != pointsPaymentType.Id)
                        .GroupBy(item => item.Type.Kind)
                        .Select(item => item.Key);

                // Count runs the LINQ query, and First below runs it again. Both see the same
                // payments because the order instance does not change in between.
                var paymentTypesCount = paymentTypes?.Count() ?? 0;

                if (paymentTypesCount == 1)
                {
                    return paymentTypes.First().ToString();
                }
                else if (paymentTypesCount > 1)
                {
                    return PaymentType.Combined.ToString();
                }

                return PaymentType.None.ToString();
            }
            catch (Exception)
            {
                return PaymentType.None.ToString();
            }
        }

        /// <summary>
        /// Binds the iiko guest resolved from checkinData to the order, or removes the order's
        /// client when no guest results, including when checkinData is null. It then stores
        /// checkinData under CheckinDataKey. On a lock, only the guest binding is repeated inside
        /// TryEditCurrentOrder. Other errors are logged and not rethrown, so the external data is
        /// still written afterwards.
        /// </summary>
        public static IOrder SetCheckinData(this IOrder order, CheckinData checkinData, IOperationService operationService = null)
        {
            try
            {
                operationService = operationService ?? PluginContext.Operations;
                order = GetCurrentVersion(order);

                var client = checkinData?.TryGetOrCreateIikoGuestFromThis(operationService);

                // When no guest is found, the check-in data is stored here and the method returns
                // early. The write at the end of the method is not reached on this path.
                if (client is null)
                {
                    operationService.RemoveOrderClient(order);
                    return order.SetExternalData(CheckinDataKey, checkinData, operationService);
                }

                operationService.AddClientToOrder(PluginContext.Credentials, order, client);
            }
            catch (EntityAlreadyInUseException)
            {
                PluginContext.Operations.TryEditCurrentOrder(current =>
                {
                    order = GetCurrentVersion(order);

                    // Inside the retry the guest is resolved with the editor's Operations, and the
                    // lambda returns after removing the client because the data is stored after
                    // the try block.
                    var client = checkinData?.TryGetOrCreateIikoGuestFromThis(current.Operations);

                    if (client is null)
                    {
                        current.Operations.RemoveOrderClient(order);
                        return;
                    }

                    current.Operations.AddClientToOrder(PluginContext.Credentials, order, client);
                });
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Не удалось привязать промокод как купон iikoCard: {ErrorMessage}", ex.Message);
            }

            // This write can itself retry once through SetExternalData if the order is still
            // locked.
            return order.SetExternalData(CheckinDataKey, checkinData, operationService);
        }

        /// <summary>
        /// Passing null removes the order's client and stores null as the check-in data, so
        /// GetCheckinData then yields no data.
        /// </summary>
        public static IOrder ClearCheckinData(this IOrder order, IOperationService operationService = null)
        {
            return order.SetCheckinData(null, operationService);
        }

        public static CheckinData GetCheckinData(this IOrder order)
        {
            return order.GetExternalData<CheckinData>(CheckinDataKey);
        }

        public static IOrder SetMarketingActionCalcData(this IOrder order, CalcResponceContent calcData, IOperationService operationService = null)
        {
            return order.SetExternalData(MarketingActionCalcDataKey, calcData, operationService);
        }

        /// <summary>
        /// Yields the response stored by MarketingActionCalc, or no data when no calc has succeeded
        /// yet. ProcessingAddingGiftsToOrder treats that case as having no gifts to add.
        /// </summary>
        public static CalcResponceContent GetMarketingActionCalcData(this IOrder order)
        {
            return order.GetExternalData<CalcResponceContent>(MarketingActionCalcDataKey);
        }

        /// <summary>
        /// A non-blank promocode is set as the order's iikoCard5 coupon. A blank one skips the
        /// coupon change but is still stored under PromocodesDataKey. Lock and error handling
        /// follow SetCheckinData: the coupon edit is retried inside TryEditCurrentOrder, other
        /// errors are only logged, and the final store always runs.
        /// </summary>
        public static IOrder SetPromocodeData(this IOrder order, string promocode, IOperationService operationService = null)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(promocode))
                {
                    Log.Information("Пустой промокод не был добавлен как купон IikoCard");
                }
                else
                {
                    operationService = operationService ?? PluginContext.Operations;
                    order = GetCurrentVersion(order);

                    var editSession = operationService.CreateEditSession();
                    editSession.ChangeOrderIikoCard5Coupon(promocode, order);
                    editSession.SubmitChanges(operationService);
                }
            }
            catch (EntityAlreadyInUseException)
            {
                PluginContext.Operations.TryEditCurrentOrder(current =>
                {
                    order = GetCurrentVersion(order);
                    var editSession = current.Operations.CreateEditSession();
                    editSession.ChangeOrderIikoCard5Coupon(promocode, order);
                    editSession.SubmitChanges(current.Operations);
                });
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Не удалось привязать промокод как купон iikoCard: {ErrorMessage}", ex.Message);
            }

            return order.SetExternalData(PromocodesDataKey, promocode, operationService);
        }

        /// <summary>
        /// Stores an empty string as the promocode. Through the blank branch of SetPromocodeData,
        /// the coupon already on the order is not changed.
        /// </summary>
        public static IOrder ClearPromocodeData(this IOrder order, IOperationService operationService = null)
        {
            return order.SetPromocodeData(string.Empty, operationService);
        }

        public static string GetPromocodeData(this IOrder order)
        {
            return order.GetExternalData<string>(PromocodesDataKey);
        }

        /// <summary>
        /// Returns false when no flag is stored for the position, because the missing data reads as
        /// a null bool?.
        /// </summary>
        public static bool PositionIsGift(this IOrder order, Guid positionId)
        {
            return order.GetExternalData<bool?>(
                string.Format(PositionAsGiftKey, positionId)) ?? false;
        }

        /// <summary>
        /// Stores true under the position's own key. No method here stores false, so clearing the
        /// flag would need a new write under the same key.
        /// </summary>
        public static IOrder SetPositionAsGift(this IOrder order, Guid positionId, IOperationService operationService = null)
        {
            return order.SetExternalData(
                string.Format(PositionAsGiftKey, positionId),
                true,
                operationService);
        }

        /// <summary>
        /// Returns this order's own Id; no stored parent order data is read.
        /// </summary>
        public static Guid GetParentOrderId(this IOrder order)
        {
            if (order is null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            return order.Id;
        }

        /// <summary>
        /// Returns this order's own Number; no stored parent order data is read.
        /// </summary>
        public static int GetParentOrderNumber(this IOrder order)
        {
            if (order is null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            return order.Number;
        }

        /// <summary>
        /// Builds the purchase number used by SailPlay as "Number / Id", for example "42 / "
        /// followed by the order Guid. SendToSailPlay and DeleteFromSailPlay both depend on it, so
        /// changing the format leaves purchases created earlier impossible to delete by the new
        /// number.
        /// </summary>
        public static string GetSailPlayOrderNum(this IOrder order)
        {
            if (order is null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            return $"{order.GetParentOrderNumber()} / {order.GetParentOrderId()}";
        }

        /// <summary>
        /// Reads the StornedOrder that SetAsParentOrder stored, keyed by ParentOrderDataKey.
        /// </summary>
        public static StornedOrder GetParentOrderData(this IOrder order)
        {
            if (order is null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            return order.GetExternalData<StornedOrder>(ParentOrderDataKey);
        }

        /// <summary>
        /// Captures the Id and Number this order instance has at call time and stores them as its
        /// parent order data.
        /// </summary>
        public static IOrder SetAsParentOrder(this IOrder order, IOperationService operationService = null)
        {
            var storned = new StornedOrder
            {
                Id = order.Id,
                Number = order.Number,
            };

            return order.SetExternalData(ParentOrderDataKey, storned, operationService);
        }

        /// <summary>
        /// Adds one unit of the product for the order's first guest, or for no guest if the order
        /// has none, then shows a notification with the product name. The product is looked up
        /// through PluginContext.Operations, while the edit uses operationService. Every failure is
        /// logged and shown as the same error message instead of being thrown.
        /// </summary>
        public static IOrder AddSailPlayPreferenceProduct(this IOrder order, Guid productId, IOperationService operationService = null)
        {
            try
            {
                operationService = operationService ?? PluginContext.Operations;
                var product = PluginContext.Operations.GetProductById(productId);

                var guest = order.Guests.AsEnumerable().FirstOrDefault();

                var editSessionProduct = operationService.CreateEditSession();
                editSessionProduct.AddOrderProductItem(1, product, order, guest, null);
                editSessionProduct.SubmitChanges(operationService);

                PluginContext.Operations.AddNotificationMessage(
                    string.Format(
                        CultureHelper.GetCultureString("string_dish_been_added"),
                        product?.Name));
            }
            catch (EntityNotFoundException ex)
            {
                Log.Warning(
                    "When adding a gift item, no product was found with {ProductId}. Error: {ErrorMessage}",
                    productId,
                    ex.Message);

                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_add_position"));
            }
            catch (ConstraintViolationException ex)
            {
                Log.Error(ex, ex.Message);
                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_add_position"));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_add_position"));
            }

            // Re-reads the order from the open orders list. Single throws
            // InvalidOperationException unless exactly one order has this Id.
            return PluginContext.Operations.GetOrders(false, false).Single(x => x.Id == order?.Id);
        }

        /// <summary>
        /// For each gift product in the stored calc result, every SKU gets one gift item priced at
        /// that product's GiftPrice. For example, one gift with two SKUs and GiftPrice 1 adds two
        /// positions, each priced 1. A failing SKU is logged and the rest continue. The passed-in
        /// instance is returned, so re-read it to see the new items.
        /// </summary>
        public static IOrder ProcessingAddingGiftsToOrder(this IOrder order, IOperationService operationService = null)
        {
            var calcOrder = order.GetMarketingActionCalcData();
            operationService = operationService ?? PluginContext.Operations;

            if (calcOrder is null)
            {
                return order;
            }

            calcOrder
                .GetGiftProducts()
                .SelectMany(item => item.Skus.Select(sku => new { Sku = sku, Price = item.GiftPrice }))
                .ToList()
                .ForEach(item =>
                {
                    try
                    {
                        var iikoProduct = operationService.GetProductById(item.Sku);
                        order.AddOrderProductGiftItem(iikoProduct, 1, item.Price, operationService);
                    }
                    catch (EntityNotFoundException ex)
                    {
                        Log.Warning(
                            "Продукт с id:{ProductId} не найден: {ErrorMessage}",
                            item.Sku,
                            ex.Message);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(
                            ex,
                            "Продукт с id:{ProductId} не удалось добавить: {ErrorMessage}",
                            item.Sku,
                            ex.Message);
                    }
                });

            return order;
        }

        /// <summary>
        /// Adds a product item with a freshly generated id and then flags that id as a gift, which
        /// lets PositionIsGift recognise the position later. A null price becomes 0. The guest is
        /// taken from the order as passed, before it is re-read.
        /// </summary>
        public static IOrder AddOrderProductGiftItem(this IOrder order, global::Resto.Front.Api.Data.Assortment.IProduct product, decimal amount, decimal? price = 0, IOperationService operationService = null)
        {
            if (order == null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            if (product == null)
            {
                throw new ArgumentNullException(nameof(product));
            }

            price = price ?? 0;
            operationService = operationService ?? PluginContext.Operations;

            var id = Guid.NewGuid();
            var orderGuestItem = order.Guests.AsEnumerable().FirstOrDefault();

            // The re-read happens after the guest is chosen and before the edit session, so the
            // session targets the current order version.
            order = order.GetCurrentVersion();

            var editSession = operationService.CreateEditSession();
            editSession.AddOrderProductItem(id, amount, product, order, orderGuestItem, null, price: price);
            editSession.SubmitChanges(operationService);

            // The flag must be written after SubmitChanges, keyed by the same id given to the
            // item. The returned order is the version read before the submit.
            order.SetPositionAsGift(id, operationService);

            return order;
        }

        /// <summary>
        /// Asks SailPlay to calculate the cart with the checked-in phone and the stored promocode.
        /// The result is stored only when the response status is Ok; otherwise any earlier calc
        /// data stays and the order is returned unchanged. Exceptions are logged and rethrown.
        /// </summary>
        public static IOrder MarketingActionCalc(this IOrder order, IOperationService operationService = null)
        {
            if (order is null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            try
            {
                var checkinData = order.GetCheckinData();

                // A blank phone is sent as null rather than as an empty string.
                var phone = string.IsNullOrWhiteSpace(checkinData?.UserPhone)
                    ? null
                    : checkinData?.UserPhone;

                var coupons = new List<string>
                {
                    order.GetPromocodeData() ?? string.Empty,
                };

                // Blank promocodes are filtered out, so an order with no stored promocode sends an
                // empty array rather than an array holding one empty string.
                var payload = new Dictionary<CalcParam, object>
                {
                    [CalcParam.UserPhone] = phone,
                    [CalcParam.Promocodes] = coupons.Where(item => !string.IsNullOrWhiteSpace(item)).ToList().ToArray(),
                    [CalcParam.Cart] = order.Items.GetCart(),
                    [CalcParam.Verbose] = VerboseDefaultValue,
                };

                var result = PluginContext.PurchaseClient.Calc(payload).Data;

                if (result != null && result.Status == ResponceStatus.Ok)
                {
                    order = order.GetCurrentVersion();
                    order = order.SetMarketingActionCalcData(result, operationService);
                }

                return order;
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Works only when the stored calc result has status Ok. The discount is the sum of Price
        /// minus the sum of NewPrice. For example, positions priced 500 and 300 with new prices 450
        /// and 300 give a discount of 50. The points and the discount become two external payments
        /// in one edit session, each added only when above zero.
        /// </summary>
        public static IOrder AddSailPlayDiscount(this IOrder order, decimal points = 0, IOperationService operationService = null)
        {
            if (order is null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            var orderCalcResult = order.GetMarketingActionCalcData();
            operationService = operationService ?? PluginContext.Operations;

            if (orderCalcResult?.Status == ResponceStatus.Ok)
            {
                var oldPrice = orderCalcResult.Cart.Positions.Sum(i => i.Price);
                var newPrice = orderCalcResult.Cart.Positions.Sum(i => i.NewPrice);
                var calculatedDiscount = oldPrice - newPrice;

                Log.Information("Старая цена корзины от SailPlay: {OldPrice}", oldPrice);
                Log.Information("Новая цена корзины от SailPlay: {NewPrice}", newPrice);
                Log.Information("Сумма баллов для подставноки в чек: {Points}", points);
                Log.Information("Расчетная сумма скидки для подстановки в чек: {Discount}", calculatedDiscount);

                // The order is re-read before the session is created, so both payments target the
                // current version.
                order = order.GetCurrentVersion();
                var editSession = operationService.CreateEditSession();

                // Добавляем бонусы
                if (points > decimal.Zero)
                {
                    try
                    {
                        // Despite the variable name, this is the SailPlay points payment type; the
                        // discount payment type is used in the next block.
                        var discountPaymentType = operationService.GetSailPlayPaymentType();

                        editSession.AddExternalPaymentItem(
                            points,
                            false,
                            new ExternalPaymentItemAdditionalData
                            {
                                CustomData = Guid.NewGuid().ToString(),
                            },
                            null,
                            discountPaymentType,
                            order);

                        Log.Information(
                            "В заказ был добавлен бонусный тип в размере: {Points}",
                            points);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(
                            ex,
                            "Не удалось добавить бонусные баллы: {ErrorMessage}",
                            ex.Message);
                    }
                }

                // Добавляем скидку
                if (calculatedDiscount > decimal.Zero)
                {
                    try
                    {
                        var discountPaymentType = operationService.GetSailPlayDiscountPaymentType();

                        editSession.AddExternalPaymentItem(
                            calculatedDiscount,
                            false,
                            new ExternalPaymentItemAdditionalData
                            {
                                CustomData = Guid.NewGuid().ToString(),
                            },
                            null,
                            discountPaymentType,
                            order);

                        Log.Information(
                            "В заказбыла добавлена скидка в размере: {Discount}",
                            calculatedDiscount);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(
                            ex,
                            "Не удалось добавить скидку: {ErrorMessage}",
                            ex.Message);
                    }
                }

                // One submit sends both payments together. It still runs when either add failed,
                // so a failed add only drops that payment.
                editSession.SubmitChanges(operationService);
            }

            return order;
        }
    }
}
