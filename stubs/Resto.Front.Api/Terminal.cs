// Stands in for iikoFront itself: an in-memory terminal behind the Resto.Front.Api SDK (operation service, notifications,
// log, operator messages, UI answers), and Terminal, the driver with which a start example or a test plays the host.
// Notifications are raised synchronously on the caller's thread.
namespace Resto.Front.Api.Host
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Security.Authentication;
    using Resto.Front.Api.Data.Assortment;
    using Resto.Front.Api.Data.Common;
    using Resto.Front.Api.Data.Orders;
    using Resto.Front.Api.Data.Organization;
    using Resto.Front.Api.Data.Payments;
    using Resto.Front.Api.Data.Security;
    using Resto.Front.Api.Editors;
    using Resto.Front.Api.Exceptions;
    using Resto.Front.Api.OperationContexts;
    using Resto.Front.Api.UI;

    /// <summary>iikoFront's log: printed to the console and kept in Lines ("INFO: ...", "WARN: ...", "ERROR: ...").</summary>
    public sealed class HostLog : ILog
    {
        public List<string> Lines { get; } = new List<string>();

        internal void Write(string line)
        {
            lock (Lines) Lines.Add(line);
            Console.WriteLine("[iikoFront] " + line);
        }

        public void Info(string message) => Write("INFO: " + message);
        public void Warn(string message) => Write("WARN: " + message);
        public void Error(string message) => Write("ERROR: " + message);
        public void Error(string message, Exception exception) => Write($"ERROR: {message} ({exception?.GetType().Name}: {exception?.Message})");
    }

    /// <summary>No windows: the keyboard and the popups answer from the queues the driver was given (none left: cancel).</summary>
    public sealed class ViewManager : IViewManager
    {
        public Queue<string> KeyboardAnswers { get; } = new Queue<string>();
        public Queue<bool> PopupAnswers { get; } = new Queue<bool>();

        /// <summary>
        /// initialText and isMultiline are ignored here, and no input is shown; iikoFront itself
        /// opens an on-screen keyboard for the cashier.
        /// </summary>
        public string ShowKeyboard(string title, string initialText, bool isMultiline, int maxLength)
        {
            var answer = KeyboardAnswers.Count > 0 ? KeyboardAnswers.Dequeue() : null;
            Console.WriteLine($"[UI] keyboard '{title}' -> {answer ?? "(cancelled)"}");
            return answer == null || answer.Length <= maxLength ? answer : answer.Substring(0, maxLength);
        }

        /// <summary>
        /// When the queue is empty the answer is false at once; iikoFront itself waits for the
        /// cashier to press a button.
        /// </summary>
        public bool ShowOkCancelPopup(string title, string message)
        {
            var answer = PopupAnswers.Count > 0 && PopupAnswers.Dequeue();
            Console.WriteLine($"[UI] popup '{title}: {message}' -> {(answer ? "OK" : "Cancel")}");
            return answer;
        }

        public void ShowOkPopup(string title, string message) => Console.WriteLine($"[UI] popup '{title}: {message}' -> OK");
    }

    internal sealed class Notifier<T> : IObservable<T>
    {
        private IObserver<T>[] observers = new IObserver<T>[0];

        public IDisposable Subscribe(IObserver<T> observer)
        {
            lock (this) observers = observers.Append(observer).ToArray();
            return new Unsubscriber { Action = () => { lock (this) observers = observers.Where(o => o != observer).ToArray(); } };
        }

        /// <summary>Calls each observer; with propagate=false a handler's exception is logged, as iikoFront logs a plug-in's failure.</summary>
        public void Raise(T value, bool propagate = false)
        {
            foreach (var observer in observers)
            {
                try
                {
                    observer.OnNext(value);
                }
                catch (Exception e) when (!propagate)
                {
                    PluginContext.Log.Error("Plug-in notification handler failed", e);
                }
            }
        }

        private sealed class Unsubscriber : IDisposable
        {
            public Action Action;
            public void Dispose() { Action?.Invoke(); Action = null; }
        }
    }

    internal sealed class NotificationService : INotificationService
    {
        public readonly Notifier<EntityChangedEventArgs<IOrder>> Changed = new Notifier<EntityChangedEventArgs<IOrder>>();
        public readonly Notifier<(IOrder, Guid, IUser)> Storned = new Notifier<(IOrder, Guid, IUser)>();
        public readonly Notifier<(IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext)> Navigating
            = new Notifier<(IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext)>();
        public readonly Notifier<(IReceiptPrinter, IViewManager)> Opening = new Notifier<(IReceiptPrinter, IViewManager)>(), Closing = new Notifier<(IReceiptPrinter, IViewManager)>();

        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => Changed;
        public IObservable<(IOrder order, Guid stornoId, IUser user)> OrderStorned => Storned;
        public IObservable<(IOrder order, IPointOfSale pointOfSale, IOperationService operationService, IViewManager viewManager, INavigatingToPaymentScreenOperationContext context)> NavigatingToPaymentScreen => Navigating;
        public IObservable<(IReceiptPrinter receiptPrinter, IViewManager viewManager)> CafeSessionOpening => Opening;
        public IObservable<(IReceiptPrinter receiptPrinter, IViewManager viewManager)> CafeSessionClosing => Closing;
    }

    /// <summary>The operation service; one made for an order open in the front's editor (editableOrderId) may change that order.</summary>
    internal sealed class OperationService : IOperationService
    {
        private readonly Terminal t;
        private readonly Guid? editableOrderId;

        public OperationService(Terminal terminal, Guid? editableOrderId = null) { t = terminal; this.editableOrderId = editableOrderId; }

        public IOrder GetOrderById(Guid orderId) => t.Find(orderId);

        public IOrder TryGetOrderById(Guid orderId) { lock (t) return t.Orders.FirstOrDefault(o => o.Id == orderId); }

        public IReadOnlyList<IOrder> GetOrders(bool includeDeleted = false, bool includeClosed = false)
        {
            lock (t) return t.Orders.Where(o => (includeDeleted || o.Status != OrderStatus.Deleted) && (includeClosed || o.Status != OrderStatus.Closed)).ToArray();
        }

        public string TryGetOrderExternalDataByKey(IOrder order, string key)
        {
            lock (t) return t.Find(order?.Id ?? Guid.Empty).ExternalData.TryGetValue(key, out var value) ? value : null;
        }

        public IEditSession CreateEditSession() => new EditSession(t);

        public ISubmittedEntities SubmitChanges(ICredentials credentials, IEditSession editSession)
        {
            Authorize(credentials);
            var changes = ((EditSession)editSession).Changes;
            Order[] touched;
            lock (t)
            {
                var apply = changes.Select(c => c.Check(Editable(c.OrderId))).ToList();
                apply.ForEach(a => a());
                touched = changes.Select(c => t.Find(c.OrderId)).Distinct().ToArray();
            }
            changes.Clear();
            foreach (var order in touched)
            {
                t.RaiseChanged(order, EntityEventType.Updated);
            }
            return new Nothing();
        }

        public bool TryEditCurrentOrder(Action<(IOrder Order, IOperationService Operations)> edit)
        {
            var current = t.OrderInUse;
            if (current != null) edit((t.Find(current.Value), new OperationService(t, current)));
            return current != null;
        }

        public void AddClientToOrder(ICredentials credentials, IOrder order, IClient client)
        {
            Authorize(credentials);
            SetClient(order, client ?? throw new ArgumentNullException(nameof(client)));
        }

        public void RemoveOrderClient(IOrder order) => SetClient(order, null);

        private void SetClient(IOrder order, IClient client)
        {
            Order o;
            lock (t) (o = Editable(order?.Id ?? Guid.Empty)).Client = client;
            t.RaiseChanged(o, EntityEventType.Updated);
        }

        public IReadOnlyList<IClient> SearchClients(string searchValue)
        {
            bool Has(string s) => !string.IsNullOrEmpty(searchValue) && s != null && s.IndexOf(searchValue, StringComparison.OrdinalIgnoreCase) >= 0;
            lock (t) return t.Clients.Where(c => Has(c.Phone) || Has(c.Name)).ToArray();
        }

        public IClient CreateClient(Guid id, string name, string phone, ICredentials credentials)
        {
            Authorize(credentials);
            var client = new Client { Id = id, Name = name, Phone = phone };
            lock (t) t.Clients.Add(t.Clients.Any(c => c.Id == id) ? throw new ConstraintViolationException($"Client {id} already exists.") : client);
            return client;
        }

        public IProduct GetProductById(Guid productId) => TryGetProductById(productId) ?? throw new EntityNotFoundException($"Product {productId} not found.");

        public IProduct TryGetProductById(Guid productId) { lock (t) return t.Products.FirstOrDefault(p => p.Id == productId); }

        public bool IsProductSellingRestricted(IProduct product) { lock (t) return t.StopList.Contains(product?.Id ?? Guid.Empty); }

        public IReadOnlyList<IPaymentType> GetPaymentTypes() { lock (t) return t.PaymentTypes.ToArray(); }

        public ICredentials AuthenticateByPin(string pinCode)
        {
            lock (t) return new Credentials { User = t.Users.FirstOrDefault(u => u.Pin == pinCode) ?? throw new AuthenticationException("Unknown PIN code.") };
        }

        public IHostTerminalSettings GetHostTerminalSettings() => new Settings { UICulture = t.UICulture };

        /// <summary>
        /// The duration is ignored, and the message is only printed and added to
        /// OperatorNotifications; iikoFront shows it on the terminal's screen.
        /// </summary>
        public void AddNotificationMessage(string message, string source = null, TimeSpan? duration = null) => t.Message(t.OperatorNotifications, "NOTE", message, source);

        /// <summary>
        /// As with notifications, the duration is ignored and the text only goes to the console and
        /// OperatorErrors.
        /// </summary>
        public void AddErrorMessage(string message, string source = null, TimeSpan? duration = null) => t.Message(t.OperatorErrors, "ERROR", message, source);

        private static void Authorize(ICredentials credentials)
        {
            if (!(credentials is Credentials)) throw new ArgumentNullException(nameof(credentials), "No valid credentials.");
        }

        private Order Editable(Guid orderId)
        {
            var order = t.Find(orderId);
            return t.OrderInUse != orderId || editableOrderId == orderId ? order : throw new EntityAlreadyInUseException($"Order {order.Number} is open in the front's editor.");
        }
    }

    /// <summary>
    /// The driver: plays iikoFront's own part. Creating it sets up Resto.Front.Api.PluginContext (Log, Operations, Notifications).
    /// </summary>
    public sealed class Terminal
    {
        public static readonly Guid CoffeeId = new Guid("11111111-0000-0000-0000-000000000001");
        public static readonly Guid CroissantId = new Guid("11111111-0000-0000-0000-000000000002");
        public static readonly Guid CheesecakeId = new Guid("11111111-0000-0000-0000-000000000003");
        public static readonly Guid WaterId = new Guid("11111111-0000-0000-0000-000000000004");

        private readonly NotificationService notifications;

        public Terminal()
        {
            Log = new HostLog();
            ViewManager = new ViewManager();
            notifications = new NotificationService();
            Operations = new OperationService(this);
            PluginContext.Log = Log;
            PluginContext.Operations = Operations;
            PluginContext.Notifications = notifications;
        }

        public HostLog Log { get; }
        public ViewManager ViewManager { get; }
        public IOperationService Operations { get; }

        public List<Product> Products { get; } = new List<Product>();
        /// <summary>Ids of the products on the stop list.</summary>
        public HashSet<Guid> StopList { get; } = new HashSet<Guid>();
        public List<PaymentType> PaymentTypes { get; } = new List<PaymentType>();
        public List<User> Users { get; } = new List<User>();
        public List<Client> Clients { get; } = new List<Client>();
        public List<Order> Orders { get; } = new List<Order>();
        public CultureInfo UICulture { get; set; } = new CultureInfo("en-US");
        /// <summary>The order open in the front's editor: only the operation service handed out with it may change it.</summary>
        public Guid? OrderInUse { get; set; }
        public List<string> OperatorNotifications { get; } = new List<string>();
        public List<string> OperatorErrors { get; } = new List<string>();

        /// <summary>The catalogue, users and payment types of SHARED_FACTS.</summary>
        public Terminal Seed()
        {
            AddProduct("Coffee", 150, CoffeeId);
            AddProduct("Croissant", 120, CroissantId);
            AddProduct("Cheesecake", 250, CheesecakeId);
            AddProduct("Water", 80, WaterId);
            Users.Add(new User { Id = Guid.NewGuid(), Name = "Plugin", Pin = "7777" });
            Users.Add(new User { Id = Guid.NewGuid(), Name = "Cashier", Pin = "1111" });
            foreach (var (name, kind) in new[] { ("Cash", PaymentTypeKind.Cash), ("Card", PaymentTypeKind.Card), ("SailPlay Points", PaymentTypeKind.External), ("SailPlay Discount", PaymentTypeKind.External) })
            {
                PaymentTypes.Add(new PaymentType { Id = Guid.NewGuid(), Name = name, Kind = kind });
            }
            return this;
        }

        public Product AddProduct(string name, decimal price, Guid? id = null)
        {
            var product = new Product { Id = id ?? Guid.NewGuid(), Name = name, Price = price };
            lock (this) Products.Add(product);
            return product;
        }

        public void OpenCafeSession()
        {
            Log.Info("Cafe session opening");
            notifications.Opening.Raise((new Nothing(), ViewManager));
        }

        public void CloseCafeSession()
        {
            Log.Info("Cafe session closing");
            notifications.Closing.Raise((new Nothing(), ViewManager));
        }

        /// <summary>A new order (cashier "Cashier" or the first user) with the items given; an unknown product name adds a product at that price.</summary>
        public Order CreateOrder(params (string Product, decimal Price, decimal Amount)[] items) => CreateOrder(new Order(), OrderServiceTypes.Common, items);

        public Order CreateDeliveryOrder(params (string Product, decimal Price, decimal Amount)[] items) => CreateOrder(new DeliveryOrder(), OrderServiceTypes.Delivery, items);

        private Order CreateOrder(Order order, OrderServiceTypes serviceType, (string Product, decimal Price, decimal Amount)[] items)
        {
            lock (this)
            {
                order.Id = Guid.NewGuid();
                order.Number = Orders.Count + 1;
                order.OpenTime = DateTime.Now;
                order.Cashier = order.Waiter = Users.FirstOrDefault(u => u.Name == "Cashier") ?? Users.FirstOrDefault();
                order.OrderType = new OrderType { OrderServiceType = serviceType };
                order.Guests = new[] { new GuestItem { Id = Guid.NewGuid(), Name = "Guest 1" } };
                Orders.Add(order);
            }
            foreach (var (product, price, amount) in items)
            {
                AddItem(order.Id, product, price, amount);
            }
            RaiseChanged(order, EntityEventType.Created);
            Log.Info($"Order {order.Number} created, sum {order.ResultSum}");
            return order;
        }

        public ProductItem AddItem(Guid orderId, string product, decimal price, decimal amount = 1)
        {
            var item = new ProductItem { Id = Guid.NewGuid(), Product = ProductNamed(product, price), Price = price, Amount = amount };
            lock (this) Find(orderId).Items = Find(orderId).Items.Append(item).ToArray();
            return item;
        }

        public OrderItem AddModifier(Guid orderId, Guid parentItemId, string product, decimal price, decimal amount = 1)
        {
            var modifier = new OrderItem { Id = Guid.NewGuid(), Product = ProductNamed(product, price), Price = price, Amount = amount };
            lock (this)
            {
                var parent = Find(orderId).Items.OfType<ProductItem>().FirstOrDefault(i => i.Id == parentItemId) ?? throw new EntityNotFoundException($"Item {parentItemId} not found.");
                parent.AssignedModifiers = parent.AssignedModifiers.Append(modifier).ToArray();
            }
            return modifier;
        }

        /// <summary>A cashier's (not external) payment of that payment type.</summary>
        public PaymentItem AddPayment(Guid orderId, string paymentTypeName, decimal sum)
        {
            lock (this)
            {
                var type = PaymentTypes.FirstOrDefault(p => p.Name == paymentTypeName) ?? throw new EntityNotFoundException($"Payment type {paymentTypeName} not found.");
                var payment = new PaymentItem { Id = Guid.NewGuid(), Type = type, Sum = sum };
                Find(orderId).Payments = Find(orderId).Payments.Append(payment).ToArray();
                return payment;
            }
        }

        /// <summary>
        /// The cashier presses "Pay": the order is in the editor (OrderInUse) while NavigatingToPaymentScreen's handlers run.
        /// False when a handler cancels (OperationCanceledException); any other exception propagates.
        /// </summary>
        public bool NavigateToPaymentScreen(Guid orderId)
        {
            var order = Find(orderId);
            var previous = OrderInUse;
            OrderInUse = orderId;
            try
            {
                notifications.Navigating.Raise((order, new Nothing(), new OperationService(this, orderId), ViewManager, new Nothing()), propagate: true);
                Log.Info($"Order {order.Number}: payment screen, sum {order.ResultSum}");
                return true;
            }
            catch (OperationCanceledException)
            {
                Log.Info($"Order {order.Number}: navigating to the payment screen cancelled by a plug-in");
                return false;
            }
            finally
            {
                OrderInUse = previous;
            }
        }

        /// <summary>Pays what is left in that payment type, closes the order and raises OrderChanged (Updated).</summary>
        public void CloseOrder(Guid orderId, string paymentTypeName = "Cash")
        {
            Order order;
            lock (this)
            {
                order = Find(orderId);
                if (order.Status != OrderStatus.New && order.Status != OrderStatus.Bill) throw new InvalidOperationException($"Order {order.Number} is {order.Status}.");
                var rest = order.ResultSum - order.Payments.Sum(p => p.Sum);
                if (rest > 0) AddPayment(orderId, paymentTypeName, rest);
                order.Status = OrderStatus.Closed;
                order.CloseTime = DateTime.Now;
            }
            Log.Info($"Order {order.Number} closed, sum {order.ResultSum}");
            RaiseChanged(order, EntityEventType.Updated);
        }

        /// <summary>Storns a closed order (it becomes Deleted) and raises OrderStorned (order, storno id, cashier).</summary>
        public void StornOrder(Guid orderId)
        {
            Order order;
            lock (this)
            {
                order = Find(orderId);
                if (order.Status != OrderStatus.Closed) throw new InvalidOperationException($"Order {order.Number} is {order.Status}, not closed.");
                order.Status = OrderStatus.Deleted;
            }
            Log.Info($"Order {order.Number} storned");
            notifications.Storned.Raise((order, Guid.NewGuid(), order.Cashier));
        }

        internal Order Find(Guid orderId)
        {
            lock (this) return Orders.FirstOrDefault(o => o.Id == orderId) ?? throw new EntityNotFoundException($"Order {orderId} not found.");
        }

        internal void RaiseChanged(Order order, EntityEventType type) => notifications.Changed.Raise(new EntityChangedEventArgs<IOrder>(order, type));

        internal void Message(List<string> list, string kind, string message, string source)
        {
            lock (list) list.Add(message);
            Console.WriteLine($"[operator] {kind}: {message}" + (source == null ? "" : $" [{source}]"));
        }

        private Product ProductNamed(string name, decimal price)
        {
            lock (this) return Products.FirstOrDefault(p => p.Name == name) ?? AddProduct(name, price);
        }
    }
}
