// Stands in for iikoFront's SDK, Resto.Front.Api: the types and members the SailPlay plug-in calls, nothing more.
// The in-memory terminal behind them is in Terminal.cs.
namespace Resto.Front.Api
{
    using System;
    using System.Collections.Generic;
    using Resto.Front.Api.Data.Assortment;
    using Resto.Front.Api.Data.Common;
    using Resto.Front.Api.Data.Orders;
    using Resto.Front.Api.Data.Organization;
    using Resto.Front.Api.Data.Payments;
    using Resto.Front.Api.Data.Security;
    using Resto.Front.Api.Editors;
    using Resto.Front.Api.OperationContexts;
    using Resto.Front.Api.UI;

    public interface IFrontPlugin : IDisposable { }

    public interface IReceiptPrinter { }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    /// <summary>The host's context, set up by iikoFront (here: by Host.Terminal) before the plug-in is created.</summary>
    public static class PluginContext
    {
        public static ILog Log { get; internal set; }
        public static IOperationService Operations { get; internal set; }
        public static INotificationService Notifications { get; internal set; }
    }

    public interface INotificationService
    {
        IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }
        IObservable<(IOrder order, Guid stornoId, IUser user)> OrderStorned { get; }
        IObservable<(IOrder order, IPointOfSale pointOfSale, IOperationService operationService, IViewManager viewManager, INavigatingToPaymentScreenOperationContext context)> NavigatingToPaymentScreen { get; }
        IObservable<(IReceiptPrinter receiptPrinter, IViewManager viewManager)> CafeSessionOpening { get; }
        IObservable<(IReceiptPrinter receiptPrinter, IViewManager viewManager)> CafeSessionClosing { get; }
    }

    public interface IOperationService
    {
        IOrder GetOrderById(Guid orderId);
        IOrder TryGetOrderById(Guid orderId);
        IReadOnlyList<IOrder> GetOrders(bool includeDeleted = false, bool includeClosed = false);
        string TryGetOrderExternalDataByKey(IOrder order, string key);
        IEditSession CreateEditSession();
        ISubmittedEntities SubmitChanges(ICredentials credentials, IEditSession editSession);
        /// <summary>Runs the action on the order open in the front's editor, with an operation service allowed to edit it; false when none is open.</summary>
        bool TryEditCurrentOrder(Action<(IOrder Order, IOperationService Operations)> edit);
        void AddClientToOrder(ICredentials credentials, IOrder order, IClient client);
        void RemoveOrderClient(IOrder order);
        IReadOnlyList<IClient> SearchClients(string searchValue);
        IClient CreateClient(Guid id, string name, string phone, ICredentials credentials);
        IProduct GetProductById(Guid productId);
        IProduct TryGetProductById(Guid productId);
        bool IsProductSellingRestricted(IProduct product);
        IReadOnlyList<IPaymentType> GetPaymentTypes();
        ICredentials AuthenticateByPin(string pinCode);
        IHostTerminalSettings GetHostTerminalSettings();
        void AddNotificationMessage(string message, string source = null, TimeSpan? duration = null);
        void AddErrorMessage(string message, string source = null, TimeSpan? duration = null);
    }
}

namespace Resto.Front.Api.Attributes
{
    using System;

    /// <summary>Data only: the licence module id iikoFront checks before it creates the plug-in.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) { ModuleId = moduleId; }
        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    using System;

    public interface IProduct
    {
        Guid Id { get; }
        string Name { get; }
        decimal Price { get; }
    }

    public interface IProductSize { }
}

namespace Resto.Front.Api.Data.Common
{
    public enum EntityEventType { Created, Updated, Removed }

    public class EntityChangedEventArgs<T>
    {
        public EntityChangedEventArgs(T entity, EntityEventType eventType) { Entity = entity; EventType = eventType; }
        public T Entity { get; }
        public EntityEventType EventType { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    using System;
    using System.Collections.Generic;
    using Resto.Front.Api.Data.Assortment;
    using Resto.Front.Api.Data.Payments;
    using Resto.Front.Api.Data.Security;

    public enum OrderStatus { New, Bill, Closed, Deleted }

    public enum OrderServiceTypes { Common, Delivery }

    public interface IOrderType { OrderServiceTypes OrderServiceType { get; } }

    public interface IClient
    {
        Guid Id { get; }
        string Name { get; }
        string Phone { get; }
    }

    public interface IOrderGuestItem
    {
        Guid Id { get; }
        string Name { get; }
    }

    /// <summary>An order line; ResultSum is Amount * Price of this line alone (a product's modifiers are lines of their own).</summary>
    public interface IOrderItem
    {
        Guid Id { get; }
        IProduct Product { get; }
        decimal Amount { get; }
        decimal Price { get; }
        decimal ResultSum { get; }
    }

    public interface IOrderRootItem : IOrderItem { }

    public interface IOrderModifierItem : IOrderItem { }

    public interface IOrderProductItem : IOrderRootItem
    {
        IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; }
    }

    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        OrderStatus Status { get; }
        DateTime OpenTime { get; }
        DateTime? CloseTime { get; }
        IUser Cashier { get; }
        IUser Waiter { get; }
        IOrderType OrderType { get; }
        IClient Client { get; }
        IReadOnlyList<IOrderRootItem> Items { get; }
        IReadOnlyList<IOrderGuestItem> Guests { get; }
        IReadOnlyList<IPaymentItem> Payments { get; }
        /// <summary>The sum of the items' and their modifiers' ResultSum.</summary>
        decimal ResultSum { get; }
    }

    public interface IDeliveryOrder : IOrder { }
}

namespace Resto.Front.Api.Data.Organization
{
    using System.Globalization;

    public interface IPointOfSale { }

    public interface IHostTerminalSettings { CultureInfo UICulture { get; } }
}

namespace Resto.Front.Api.Data.Payments
{
    using System;

    public enum PaymentTypeKind { Cash, Card, External }

    public interface IPaymentType
    {
        Guid Id { get; }
        string Name { get; }
        PaymentTypeKind Kind { get; }
        bool IsCombinable { get; }
        bool IsEnabled { get; }
        bool IsHidden { get; }
    }

    public interface IPaymentItem
    {
        Guid Id { get; }
        IPaymentType Type { get; }
        decimal Sum { get; }
        /// <summary>True for a payment a plug-in added (AddExternalPaymentItem).</summary>
        bool IsExternal { get; }
    }

    public class ExternalPaymentItemAdditionalData
    {
        public string CustomData { get; set; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    using System;

    public interface IUser
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface ICredentials { }
}

namespace Resto.Front.Api.Editors
{
    using System;
    using Resto.Front.Api.Data.Assortment;
    using Resto.Front.Api.Data.Orders;
    using Resto.Front.Api.Data.Payments;

    /// <summary>Records changes; IOperationService.SubmitChanges applies them.</summary>
    public interface IEditSession
    {
        void AddOrderProductItem(decimal amount, IProduct product, IOrder order, IOrderGuestItem guest, IProductSize productSize, decimal? price = null);
        void AddOrderProductItem(Guid id, decimal amount, IProduct product, IOrder order, IOrderGuestItem guest, IProductSize productSize, decimal? price = null);
        void AddExternalPaymentItem(decimal sum, bool isProcessed, ExternalPaymentItemAdditionalData additionalData, ExternalPaymentItemAdditionalData chequeAdditionalData, IPaymentType paymentType, IOrder order);
        void DeleteExternalPaymentItem(IPaymentItem paymentItem, IOrder order);
        void AddOrderExternalData(string key, string value, bool isPublic, IOrder order);
        void ChangeOrderIikoCard5Coupon(string coupon, IOrder order);
    }

    public interface ISubmittedEntities { }
}

namespace Resto.Front.Api.Exceptions
{
    using System;

    public class EntityNotFoundException : Exception { public EntityNotFoundException(string message) : base(message) { } }

    public class EntityAlreadyInUseException : Exception { public EntityAlreadyInUseException(string message) : base(message) { } }

    public class ConstraintViolationException : Exception { public ConstraintViolationException(string message) : base(message) { } }
}

namespace Resto.Front.Api.Extensions
{
    using Resto.Front.Api.Data.Orders;
    using Resto.Front.Api.Editors;

    public static class EditorExtensions
    {
        /// <summary>Deletes a root item (with its modifiers) from the order.</summary>
        public static void DeleteOrderItem(this IEditSession editSession, IOrder order, IOrderRootItem item)
            => ((Host.EditSession)editSession).DeleteOrderItem(order, item);
    }
}

namespace Resto.Front.Api.OperationContexts
{
    public interface INavigatingToPaymentScreenOperationContext { }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        string ShowKeyboard(string title, string initialText, bool isMultiline, int maxLength);
        bool ShowOkCancelPopup(string title, string message);
        void ShowOkPopup(string title, string message);
    }
}
