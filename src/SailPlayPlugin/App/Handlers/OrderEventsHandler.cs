/*
 * Sends closed orders to SailPlay and deletes storned orders from it, skipping delivery orders in
 * both cases. SetUp builds the subscriptions into one composite. When the first order-changed
 * subscription reports an error, that error is logged, all subscriptions are disposed and SetUp
 * builds them again. Exceptions inside the send and delete handlers are caught and logged, so they
 * do not end their subscriptions.
 */
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using SailPlayPlugin.App.Extensions;
using Serilog;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace SailPlayPlugin.App.Handlers
{
    public sealed class OrderEventsHandler : IDisposable
    {
        /// <summary>
        /// Not readonly because OnOrderChangedError replaces it with a new composite.
        /// </summary>
        private CompositeDisposable _disposable;
        public OrderEventsHandler()
        {
            SetUp();
        }

        public void Dispose()
        {
            _disposable?.Dispose();
        }

        private void SetUp()
        {
            // The first subscription's per-order action is empty; only its error callback has an
            // effect. The second passes every update while the order status is Closed, so a closed
            // order that is updated again is sent again.
            _disposable = new CompositeDisposable
            {
                PluginContext.Notifications.OrderChanged
                    .Select(e => e.Entity)
                    .Subscribe(
                    order =>
                    {
                    },
                    OnOrderChangedError),
                PluginContext.Notifications.OrderChanged
                    .Where(e => e.EventType == EntityEventType.Updated)
                    .Where(e => e.Entity.Status == OrderStatus.Closed)
                    .Subscribe(SendOrderToSailPlay),
                PluginContext.Notifications.OrderStorned.Subscribe(DeleteOrderFromSailPlay)
            };
        }

        private void SendOrderToSailPlay(EntityChangedEventArgs<IOrder> args)
        {
            try
            {
                // Delivery orders are filtered here rather than in the subscription, inside the
                // try.
                if (!(args.Entity is IDeliveryOrder))
                {
                    SendOrderToSailPlay(args.Entity);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Событие {EventName} завершилось ошибкой: {ErrorMessage}", nameof(SendOrderToSailPlay), e.Message);
            }
        }

        private void SendOrderToSailPlay(IOrder order)
        {
            order.SendToSailPlay();
        }

        /// <summary>
        /// Item1 of the tuple is the storned order; deletion is skipped for delivery orders.
        /// </summary>
        private void DeleteOrderFromSailPlay((IOrder, Guid, IUser) arg)
        {
            try
            {
                if (!(arg.Item1 is IDeliveryOrder))
                {
                    DeleteOrderFromSailPlay(arg.Item1);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Событие {EventName} завершилось ошибкой: {ErrorMessage}", nameof(DeleteOrderFromSailPlay), e.Message);
            }
        }

        private void DeleteOrderFromSailPlay(IOrder order)
        {
            order.DeleteFromSailPlay();
        }

        /// <summary>
        /// Logs the error, disposes every subscription, including send and delete, and subscribes
        /// all of them again from scratch.
        /// </summary>
        private void OnOrderChangedError(Exception exception)
        {
            Log.Error(exception, exception?.Message);
            _disposable?.Dispose();
            SetUp();
        }
    }
}
