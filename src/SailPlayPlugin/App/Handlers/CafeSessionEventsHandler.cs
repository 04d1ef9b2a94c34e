/*
 * Subscribes to cafe session opening and closing notifications for the handler's lifetime and
 * writes diagnostic log entries for them. On opening it checks, one step after another, that the
 * plugin credentials and both SailPlay payment types can be obtained, then logs a summary of all
 * payment types. Each step has its own try/catch, so one failure does not skip the later checks.
 * Closing only logs a line. Dispose ends both subscriptions.
 */
using SailPlayPlugin.App.Extensions;
using Serilog;
using System;
using System.Linq;
using System.Reactive.Disposables;

namespace SailPlayPlugin.App.Handlers
{
    public sealed class CafeSessionEventsHandler : IDisposable
    {
        /// <summary>
        /// Holds both notification subscriptions; disposing it unsubscribes both handlers together.
        /// </summary>
        private readonly CompositeDisposable _disposable;
        public CafeSessionEventsHandler()
        {
            _disposable = new CompositeDisposable
            {
                PluginContext.Notifications.CafeSessionClosing.Subscribe(OnCafeSessionClosing),
                PluginContext.Notifications.CafeSessionOpening.Subscribe(OnCafeSessionOpening)
            };
        }

        #region CafeSessionOpening
        /// <summary>
        /// Outer guard: any exception escaping the opening checks is logged with its message
        /// instead of propagating into the notification subscription.
        /// </summary>
        private void OnCafeSessionOpening((Resto.Front.Api.IReceiptPrinter receiptPrinter, Resto.Front.Api.UI.IViewManager viewManager) obj)
        {
            try
            {
                OnCafeSessionOpening();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "При обработке события открытия смены произошла ошибка: {ErrorMessage}", ex.Message);
            }
        }

        private void OnCafeSessionOpening()
        {
            Log.Information("Cafe Session Opening.");
            try
            {
                // Reading the credentials is itself the check: a null result and a thrown
                // exception are logged as separate errors.
                var userByPinCode = PluginContext.Credentials;

                if (userByPinCode == null)
                {
                    Log.Error("Не удалось получить учетку плагина по пинкоду");
                }
                else
                {
                    Log.Information("Удалось получить учетку плагина по пинкоду");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Не удалось получить учетку плагина по пинкоду");
            }

            try
            {
                // A null bonus payment type is logged as an error, but the opening checks go on to
                // the discount type.
                var sailPlayPaymentType = PluginContext.Operations.GetSailPlayPaymentType();

                if (sailPlayPaymentType == null)
                {
                    Log.Error("Не удалось получить бонусный тип оплаты SailPlay");
                }
                else
                {
                    Log.Information("Удалось получить бонусный тип оплаты SailPlay");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Не удалось получить бонусный тип оплаты SailPlay");
            }

            try
            {
                var sailPlayDiscountPaymentType = PluginContext.Operations.GetSailPlayDiscountPaymentType();

                if (sailPlayDiscountPaymentType == null)
                {
                    Log.Error("Не удалось получить скидочный тип оплаты SailPlay");
                }
                else
                {
                    Log.Information("Удалось получить скидочный тип оплаты SailPlay");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Не удалось получить скидочный тип оплаты SailPlay");
            }

            try
            {
                // Projects each payment type to its name and three flags, so each logged entry
                // shows only those four properties rather than the whole object.
                var paymentTypes = PluginContext.Operations.GetPaymentTypes().Select(item => new
                {
                    item.Name,
                    item.IsCombinable,
                    item.IsEnabled,
                    item.IsHidden
                });

                Log.Information("Тыпы оплат: {PaymentTypes}", paymentTypes);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Не удалось получить типы оплаты");
            }
        }
        #endregion

        #region CafeSessionClosing
        /// <summary>
        /// Same guard as on opening: exceptions from the closing work are logged rather than passed
        /// back to the notification stream.
        /// </summary>
        private void OnCafeSessionClosing((Resto.Front.Api.IReceiptPrinter receiptPrinter, Resto.Front.Api.UI.IViewManager viewManager) obj)
        {
            try
            {
                OnCafeSessionClosing();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "При обработке события закрытия смены произошла ошибка: {ErrorMessage}", ex.Message);
            }
        }

        private void OnCafeSessionClosing()
        {
            Log.Information("Cafe Session Closing.");
        }
        #endregion

        /// <summary>
        /// Ends both subscriptions; after this neither session event reaches the handler.
        /// </summary>
        public void Dispose()
        {
            _disposable?.Dispose();
        }
    }
}
