/*
 * Backs the promocode-only screen of an order. The operator enters a code, and ApplyPromocode
 * checks it with the promocode client and stores it on the order. GoToPaymentEditor runs the
 * calculation with retry, adds gifts and a zero-point SailPlay discount, then closes the view
 * session. Unlike the guest screen, it clears check-in data and looks up the code without a phone.
 */
using System;
using System.Linq;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Extensions;
using SailPlayPlugin.App.Helpers;
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Views;
using Serilog;

namespace SailPlayPlugin.App.Wpf.Models
{
    internal class OrderPromocodeModel : BaseModel
    {
        private readonly Guid _orderId;
        private readonly IViewManager _viewManager;
        private readonly IOperationService _operationService;
        private readonly Action<Exception> _onError;

        private string _promocode = string.Empty;
        public string Promocode
        {
            get => _promocode;
            set
            {
                SetProperty(ref _promocode, value);
                // Any new value, even the same text, clears the applied flag and so restores the
                // button text.
                IsPromoCodeApplied = false;
            }
        }

        private bool _isPromoCodeApplied;
        public bool IsPromoCodeApplied
        {
            get => _isPromoCodeApplied;
            set
            {
                SetProperty(ref _isPromoCodeApplied, value);
                // The button text always follows the flag.
                PromocodeButtonText = value ? "Промокод применён" : "Применить промокод";
            }
        }

        private string _promocodeButtonText = "Применить промокод";
        public string PromocodeButtonText
        {
            get => _promocodeButtonText;
            set => SetProperty(ref _promocodeButtonText, value);
        }

        public OrderPromocodeModel() { }

        public OrderPromocodeModel(Guid orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
        {
            _orderId = orderId;
            _viewManager = viewManager;
            _operationService = operationService;
            _onError = onError;
        }

        public void ShowPromocodeKeyboard()
        {
            Promocode = _viewManager.ShowKeyboard(ViewModel.Window, "Введите промокод", Promocode, 50);
        }

        public void ClearingInput()
        {
            Promocode = string.Empty;
        }

        public void ApplyPromocode()
        {
            // Takes the first promocode returned without comparing its number; missing data counts
            // as not applicable.
            var promocode = PluginContext.PromocodeClient.GetPromocodeInfo(Promocode).Data?.Promocodes?.FirstOrDefault();
            if (promocode?.CanBeApplied != true)
            {
                _operationService.AddErrorMessage($"Промокод {Promocode} не может быть применён");
                return;
            }

            _operationService.GetOrderById(_orderId).SetPromocodeData(Promocode, _operationService);
            // Set only after the order holds the code.
            IsPromoCodeApplied = true;
        }

        public void GoToPaymentEditor()
        {
            try
            {
                // Check-in data is set to null on the order before anything else; the discount
                // below is always zero points.
                var order = _operationService.GetOrderById(_orderId).SetCheckinData(null, _operationService);
                if (!IsPromoCodeApplied)
                {
                    // An unapplied code is removed before the calculation that
                    // ShowRetryCalcIfError runs on this order.
                    order = order.ClearPromocodeData(_operationService);
                }
                _viewManager.ShowRetryCalcIfError(_operationService, order, ViewModel.Window)
                    .ProcessingAddingGiftsToOrder(_operationService)
                    .AddSailPlayDiscount(decimal.Zero, _operationService);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                _onError?.Invoke(ex);
            }
            finally
            {
                // Closes on success and failure alike, after onError has run.
                PluginContext.ViewSession.Close();
            }
        }

        public void GoToBackPopUp()
        {
            // Replaces this window with a new action selector for the same order.
            PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(_orderId, _viewManager, _operationService, _onError));
        }

        public void ClosePopUp()
        {
            try
            {
                // Cancellation reaches the caller as OperationCanceledException; the session
                // closes even if the callback throws.
                _onError?.Invoke(new OperationCanceledException());
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }
    }
}
