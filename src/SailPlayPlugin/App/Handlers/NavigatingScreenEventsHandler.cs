/*
 * Handles the move to the payment screen. For a non-delivery order with a positive total, it
 * removes SailPlay payments and gift items through a fresh edit session and then shows the action
 * selector view. An error the view reports through its callback is rethrown after the view call.
 * Cancellation passes through to the host, while other exceptions are only logged. The view
 * session is closed on every path, including the early returns.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Extensions;
using Serilog;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace SailPlayPlugin.App.Handlers
{
    public sealed class NavigatingScreenEventsHandler : IDisposable
    {
        private readonly CompositeDisposable _disposable;

        public NavigatingScreenEventsHandler()
        {
            _disposable = new CompositeDisposable
            {
                PluginContext.Notifications.NavigatingToPaymentScreen.Subscribe(OnNavigatingToPaymentScreen)
            };
        }

        private void OnNavigatingToPaymentScreen((IOrder order, Resto.Front.Api.Data.Organization.IPointOfSale pointOfSale, IOperationService operationService, IViewManager viewManager, INavigatingToPaymentScreenOperationContext context) arg)
        {
            try
            {
                OnNavigatingToPaymentScreen(arg.order, arg.operationService, arg.viewManager);
            }
            catch (System.OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Во время выполнения сценария пеехода к экрану оплаты произошла ошибка: {ErrorMessage}", ex.Message);
            }
            finally
            {
                // Runs on every path, including the early returns for non-positive or delivery
                // orders and a rethrown cancellation.
                PluginContext.ViewSession.Close();
            }
        }

        private void OnNavigatingToPaymentScreen(IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            if (order.ResultSum <= decimal.Zero)
            {
                // если сумма заказа не положительная то не продолжаем выполнение алгоритма
                return;
            }

            if (order is IDeliveryOrder)
            {
                // если это заказ из доставки пропускаем
                return;
            }

            Log.Information("Переход к экрану оплаты.");
            // Set only by the view's error callback, then checked after the view call so the error
            // is raised from this method.
            Exception exception = null;
            try
            {

                // Clearing and submitting come first, so the selector starts from an order without
                // earlier SailPlay payments or gift items.
                var editSession = operationService
                  .CreateEditSession()
                  .ClearSailPlayPrefers(order);

                editSession.SubmitChanges(operationService);
            }
            catch(InvalidOperationException)
            {}
            catch (Exception ex)
            {
                // Other failures are logged at information level and do not stop the selector from
                // being shown.
                Log.Information(ex, ex.Message);
            }
            finally
            {
                // Placed in finally so the selector appears even when clearing or submitting
                // fails.
                ShowActionSelector(order, operationService, viewManager, error =>
                    {
                        exception = error;
                    });
            }
            if (exception != null)
            {
                // Raising it here sends it through the outer handler, where a cancellation reaches
                // the host and anything else is logged.
                throw exception;
            }
        }

        // Kept apart: under Mono (no PresentationFramework) only this method fails to compile, and the failure is logged.
        private static void ShowActionSelector(IOrder order, IOperationService operationService, IViewManager viewManager, Action<Exception> onError)
        {
            // ShowView receives a factory rather than a view, and the selector gets the order only
            // by its id.
            PluginContext.ViewSession.ShowView(() => Wpf.Views.ActionSelectorView.Generator(order.Id, viewManager, operationService, onError));
        }

        public void Dispose()
        {
            _disposable?.Dispose();
        }
    }
}
