// Stands in for iikoFront's own data behind the Resto.Front.Api SDK: the terminal's entities (live objects: a list
// property is replaced, never changed in place, when the order changes) and the edit session that records changes.
namespace Resto.Front.Api.Host
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Resto.Front.Api.Data.Assortment;
    using Resto.Front.Api.Data.Orders;
    using Resto.Front.Api.Data.Organization;
    using Resto.Front.Api.Data.Payments;
    using Resto.Front.Api.Data.Security;
    using Resto.Front.Api.Editors;
    using Resto.Front.Api.Exceptions;
    using Resto.Front.Api.OperationContexts;

    public sealed class Product : IProduct
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
    }

    public sealed class PaymentType : IPaymentType
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public PaymentTypeKind Kind { get; set; }
        public bool IsCombinable { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public bool IsHidden { get; set; }
    }

    public sealed class User : IUser
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Pin { get; set; }
    }

    public sealed class Credentials : ICredentials
    {
        public User User { get; set; }
    }

    public sealed class Client : IClient
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
    }

    public sealed class GuestItem : IOrderGuestItem
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public sealed class OrderType : IOrderType
    {
        public OrderServiceTypes OrderServiceType { get; set; }
    }

    public class OrderItem : IOrderModifierItem
    {
        public Guid Id { get; set; }
        public IProduct Product { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
        public decimal ResultSum => Amount * Price;
    }

    public sealed class ProductItem : OrderItem, IOrderProductItem
    {
        public IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; set; } = new IOrderModifierItem[0];
    }

    public sealed class PaymentItem : IPaymentItem
    {
        public Guid Id { get; set; }
        public IPaymentType Type { get; set; }
        public decimal Sum { get; set; }
        public bool IsExternal { get; set; }
    }

    public class Order : IOrder
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public OrderStatus Status { get; set; }
        public DateTime OpenTime { get; set; }
        public DateTime? CloseTime { get; set; }
        public IUser Cashier { get; set; }
        public IUser Waiter { get; set; }
        public IOrderType OrderType { get; set; }
        public IClient Client { get; set; }
        public IReadOnlyList<IOrderRootItem> Items { get; set; } = new IOrderRootItem[0];
        public IReadOnlyList<IOrderGuestItem> Guests { get; set; } = new IOrderGuestItem[0];
        public IReadOnlyList<IPaymentItem> Payments { get; set; } = new IPaymentItem[0];
        public decimal ResultSum => Items.Sum(i => i.ResultSum + ((i as IOrderProductItem)?.AssignedModifiers.Sum(m => m.ResultSum) ?? 0));

        /// <summary>Not in the SDK's IOrder: what plug-ins stored on the order, for a test to read.</summary>
        public Dictionary<string, string> ExternalData { get; } = new Dictionary<string, string>();
        public string IikoCard5Coupon { get; set; }
    }

    public sealed class DeliveryOrder : Order, IDeliveryOrder { }

    internal sealed class Settings : IHostTerminalSettings { public CultureInfo UICulture { get; set; } }

    internal sealed class Nothing : IReceiptPrinter, IPointOfSale, INavigatingToPaymentScreenOperationContext, ISubmittedEntities { }

    /// <summary>Each change is checked against the order when submitted (throwing as iikoFront does) and then applied.</summary>
    public sealed class EditSession : IEditSession
    {
        private readonly Terminal terminal;

        internal EditSession(Terminal terminal) { this.terminal = terminal; }

        internal List<(Guid OrderId, Func<Order, Action> Check)> Changes { get; } = new List<(Guid, Func<Order, Action>)>();

        private void Add(IOrder order, Func<Order, Action> check) => Changes.Add(((order ?? throw new ArgumentNullException(nameof(order))).Id, check));

        private static void RequireOpen(Order o)
        {
            if (o.Status != OrderStatus.New && o.Status != OrderStatus.Bill)
            {
                throw new ConstraintViolationException($"Order {o.Number} is {o.Status}.");
            }
        }

        public void AddOrderProductItem(decimal amount, IProduct product, IOrder order, IOrderGuestItem guest, IProductSize productSize, decimal? price = null)
            => AddOrderProductItem(Guid.NewGuid(), amount, product, order, guest, productSize, price);

        /// <summary>
        /// guest and productSize are ignored in this stub, so the new line belongs to no guest and
        /// has no size, unlike iikoFront, which adds the item for the given guest in the given
        /// size.
        /// </summary>
        public void AddOrderProductItem(Guid id, decimal amount, IProduct product, IOrder order, IOrderGuestItem guest, IProductSize productSize, decimal? price = null)
        {
            if (product == null) throw new ArgumentNullException(nameof(product));
            Add(order, o =>
            {
                RequireOpen(o);
                if (terminal.StopList.Contains(product.Id))
                {
                    throw new ConstraintViolationException($"Product {product.Name} is on the stop list.");
                }
                var item = new ProductItem { Id = id, Product = product, Amount = amount, Price = price ?? product.Price };
                return () => o.Items = o.Items.Append(item).ToArray();
            });
        }

        internal void DeleteOrderItem(IOrder order, IOrderRootItem item) => Add(order, o =>
        {
            RequireOpen(o);
            var found = o.Items.FirstOrDefault(i => i.Id == item?.Id) ?? throw new EntityNotFoundException($"Item {item?.Id} not found in order {o.Number}.");
            return () => o.Items = o.Items.Where(i => i != found).ToArray();
        });

        /// <summary>
        /// isProcessed, additionalData and chequeAdditionalData are ignored in this stub, and the
        /// payment keeps only its type and sum. In iikoFront they mark whether the payment is
        /// processed and carry its extra data.
        /// </summary>
        public void AddExternalPaymentItem(decimal sum, bool isProcessed, ExternalPaymentItemAdditionalData additionalData, ExternalPaymentItemAdditionalData chequeAdditionalData, IPaymentType paymentType, IOrder order)
        {
            if (paymentType == null) throw new ArgumentNullException(nameof(paymentType));
            Add(order, o =>
            {
                RequireOpen(o);
                var payment = new PaymentItem { Id = Guid.NewGuid(), Type = paymentType, Sum = sum, IsExternal = true };
                return () => o.Payments = o.Payments.Append(payment).ToArray();
            });
        }

        public void DeleteExternalPaymentItem(IPaymentItem paymentItem, IOrder order) => Add(order, o =>
        {
            RequireOpen(o);
            var found = o.Payments.FirstOrDefault(p => p.Id == paymentItem?.Id && p.IsExternal)
                ?? throw new EntityNotFoundException($"External payment {paymentItem?.Id} not found in order {o.Number}.");
            return () => o.Payments = o.Payments.Where(p => p != found).ToArray();
        });

        /// <summary>
        /// isPublic is ignored in this stub; in iikoFront it decides whether the value is visible
        /// outside the plug-in that wrote it.
        /// </summary>
        public void AddOrderExternalData(string key, string value, bool isPublic, IOrder order)
            => Add(order, o => () => o.ExternalData[key] = value);

        public void ChangeOrderIikoCard5Coupon(string coupon, IOrder order)
            => Add(order, o => () => o.IikoCard5Coupon = coupon);
    }
}
