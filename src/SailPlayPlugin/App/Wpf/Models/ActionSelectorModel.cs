/*
 * Runs the action-selection popup for one order. Each GoTo popup method asks
 * PluginContext.ViewSession to build and show another popup from the same order id, view manager,
 * operation service and error callback, and a failure there is only logged. GoToPaymentEditor and
 * ClosePopUp both end the flow: they dispose the model, which clears the shared references, and
 * then close this popup's window. GoToPaymentEditor first resets the order's promocode and
 * check-in data, recalculates the order and adds gifts. ClosePopUp reports cancellation to the
 * caller through the error callback.
 */
using System;
using SailPlayPlugin.App.Wpf.Base;
using Serilog;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Wpf.Views;
using System.Windows;
using Resto.Front.Api.Data.Common;
using SailPlayPlugin.App.Extensions;

namespace SailPlayPlugin.App.Wpf.Models
{
    public class ActionSelectorModel : BaseModel
    {
        /// <summary>
        /// Set once in the constructor and kept by Dispose, unlike the other three fields.
        /// </summary>
        private readonly Guid _orderId;
        private IViewManager _viewManager;
        private IOperationService _operationService;
        private Action<Exception> _onError;

        /// <summary>
        /// With this constructor every field keeps its default, so the GoTo methods pass Guid.Empty
        /// and null services on to the next view.
        /// </summary>
        public ActionSelectorModel()
        {

        }

        public ActionSelectorModel(Guid orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
        {
            _orderId = orderId;
            _viewManager = viewManager;
            _operationService = operationService;
            _onError = onError;
        }

        /// <summary>
        /// Переход к Вывду PopUp окна регистрации гостя
        /// </summary>
        public void GoToRegistrationPopUp()
        {
            try
            {
                // ShowView receives a factory, so the view is built by the session. A failure is
                // only logged: _onError is not called and this window stays open.
                PluginContext.ViewSession.ShowView(() => GuestRegistrationView.Generator(_orderId, _viewManager, _operationService, _onError));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Переход к выводу PopUp окна регистрации новой карты
        /// </summary>
        public void GoToNewCardPopUp()
        {
            try
            {
                PluginContext.ViewSession.ShowView(() => NewCardView.Generator(_orderId, _viewManager, _operationService, _onError));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Переход к выводу PopUp окна Чек-ина
        /// </summary>
        public void GoToCheckInPopUp()
        {
            try
            {
                PluginContext.ViewSession.ShowView(() => GuestCheckinView.Generator(_orderId, _viewManager, _operationService, _onError));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }
		
		/// <summary>
        /// Переход к выводу PopUp окна Промокода
        /// </summary>
        public void GoToPromocodePopUp()
        {
            try
            {
                PluginContext.ViewSession.ShowView(() => OrderPromocodeView.Generator(_orderId, _viewManager, _operationService, _onError));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }		

        /// <summary>
        /// Переход к расчёту и оплате
        /// </summary>
        public void GoToPaymentEditor()
        {
            try
            {
                // The order is read fresh by id each time, so the steps below act on its current
                // state.
                var order = PluginContext.Operations.GetOrderById(_orderId);
                // The order matters: promocode and check-in data are cleared first, then the
                // recalculation (with retry) runs in this popup's window, and only then are gifts
                // added and the SailPlay discount set to zero.
                order.ClearPromocodeData(_operationService)
                     .SetCheckinData(null, _operationService);
                _viewManager.ShowRetryCalcIfError(_operationService, order, ViewModel.Window);
                order.ProcessingAddingGiftsToOrder(_operationService)
                     .AddSailPlayDiscount(decimal.Zero, _operationService);

                // Dispose is reached only when every step succeeded. On failure the fields stay
                // set, so the catch can still use _onError.
                Dispose();
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                // The null check covers the parameterless constructor, which leaves the callback
                // unset.
                _onError?.Invoke(ex);
            }
            finally
            {
                // The finally block closes the window on both success and failure.
                // Dispatcher.Invoke runs the close synchronously on the window's UI thread.
                this.ViewModel.Window.Dispatcher.Invoke(() => ViewModel.Window.Close());
            }
        }

        /// <summary>
        /// Завершение PopUp окна (Отмена)
        /// </summary>
        public void ClosePopUp()
        {
            try
            {
                // Cancellation reaches the caller as an OperationCanceledException through the
                // same callback used for errors, and this happens before Dispose clears it. With
                // no catch here, an exception thrown by the callback propagates after the window
                // is closed.
                _onError?.Invoke(new OperationCanceledException());

                Dispose();
            }
            finally
            {
                this.ViewModel.Window.Dispatcher.Invoke(() => ViewModel.Window.Close());
            }
        }

        protected override void Dispose(bool disposing)
        {
            // References are dropped only on an explicit dispose, and the base class then finishes
            // its own cleanup.
            if (disposing)
            {
                _viewManager = null;
                _operationService = null;
                _onError = null;
            }

            base.Dispose(disposing);
        }
    }
}
