/*
 * Runs the guest check-in popup for one order. The operator types either a phone number or a card
 * number on an on-screen keyboard, the model looks the guest up through PluginContext.UserClient,
 * and the result is stored on the order as CheckinData. The two fields exclude each other:
 * entering one locks the other until the entry is cleared, and when both hold text the phone wins.
 * The constructor pre-fills whichever identifier the order already carries. Navigation goes back
 * to ActionSelectorView, forward to OrderGuestInfoView, or closes the session after reporting
 * cancellation through the shared error callback.
 */
using Awesome.Iiko.SailPlayClients.Enums;
using Awesome.Iiko.SailPlayClients.Params;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Extensions;
using SailPlayPlugin.App.Helpers;
using SailPlayPlugin.App.Models;
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Views;
using Serilog;
using System;
using System.Collections.Generic;

namespace SailPlayPlugin.App.Wpf.Models
{
    internal class GuestCheckinModel : BaseModel
    {
        /// <summary>
        /// The order whose check-in data is read and written; it is passed unchanged to the next
        /// view.
        /// </summary>
        private readonly Guid _orderId;
        private readonly IViewManager _viewManager;
        private readonly IOperationService _operationService;
        /// <summary>
        /// Callback handed on from view to view; ClosePopUp reports cancellation through it.
        /// </summary>
        private readonly Action<Exception> _onError;

        #region Свойства

        /// <summary>
        /// Holds the digits without any '+' sign. It starts empty so the setter's Equals call never
        /// runs on null.
        /// </summary>
        private string _phone = string.Empty;

        public string Phone
        {
            get => _phone;

            set
            {
                // Strips the plus so "+79..." and "79..." compare equal.
                string phone = value.Replace("+", "");

                if (!_phone.Equals(phone))
                {
                    _phone = phone;

                    // Numbers beginning with "79" are cut to 11 characters, so "7912345678901"
                    // becomes "79123456789", while longer numbers with other prefixes are kept
                    // whole. The cut happens after the equality check, so that check compares the
                    // untruncated text.
                    if (_phone.Length > 11)
                    {
                        if (_phone[0] == '7')
                            if (_phone[1] == '9')
                                _phone = _phone.Substring(0, 11);
                    }

                    // Any change to the phone locks the card field; ShowPhoneKeyboard (on a blank
                    // entry) and ClearingInputs unlock it again.
                    IsCardNumberEnabled = false;

                    OnPropertyChanged(nameof(Phone));
                }
            }
        }

        private string _cardNumber = string.Empty;

        public string CardNumber
        {
            get => _cardNumber;

            set
            {
                if (!_cardNumber.Equals(value))
                {
                    _cardNumber = value;

                    // Mirrors the phone setter: a changed card number locks the phone field.
                    IsPhoneEnabled = false;

                    OnPropertyChanged(nameof(CardNumber));
                }
            }
        }

        private bool _isPhoneEnabled = true;

        public bool IsPhoneEnabled
        {
            get => _isPhoneEnabled;

            set
            {
                if (!_isPhoneEnabled.Equals(value))
                {
                    _isPhoneEnabled = value;

                    OnPropertyChanged(nameof(IsPhoneEnabled));
                }
            }
        }

        private bool _isCardNumberEnabled = true;

        public bool IsCardNumberEnabled
        {
            get => _isCardNumberEnabled;

            set
            {
                if (!_isCardNumberEnabled.Equals(value))
                {
                    _isCardNumberEnabled = value;

                    OnPropertyChanged(nameof(IsCardNumberEnabled));
                }
            }
        }

        #endregion Свойства

        /// <summary>
        /// Leaves all services null, so LoadCheckinData returns without doing anything.
        /// </summary>
        public GuestCheckinModel()
        {
        }

        public GuestCheckinModel(Guid orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
        {
            _orderId = orderId;
            _viewManager = viewManager;
            _operationService = operationService;
            _onError = onError;

            // Runs during construction, so the popup opens already filled from the order.
            LoadCheckinData();
        }

        public void LoadCheckinData()
        {
            IOrder order = null;

            try
            {
                // Covers the parameterless construction path, where no service is set.
                if (_operationService == null)
                {
                    return;
                }

                order = _operationService.GetOrderById(_orderId);
                CheckinData checkinData = order.GetCheckinData();
                // A stored phone is preferred, and OriginId is loaded only when no phone is
                // stored. Loading through the setters also locks the opposite field.
                if (checkinData != null)
                {
                    if (!string.IsNullOrWhiteSpace(checkinData.UserPhone))
                    {
                        Phone = checkinData.UserPhone;
                    }
                    else if (!string.IsNullOrWhiteSpace(checkinData.OriginId))
                    {
                        CardNumber = checkinData.OriginId;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the popup stays usable with empty fields.
                Log.Error(
                    ex,
                    "При загрузке данных пользователя прикрепленных к заказу {OrderNum}:{OrderId} произошла ошибка: {ErrorMessage}",
                    order?.Number,
                    order?.Id,
                    ex.Message);
            }
        }

        public void ShowPhoneKeyboard()
        {
            try
            {
                // Passes the current phone without '+' and a 12-character limit. The returned text
                // goes back through the setter, which strips '+' and may truncate it.
                Phone =
                    KeyboardHelper.ShowKeyboard(
                        _viewManager,
                        ViewModel.Window,
                        CultureHelper.GetCultureString("string_enter_phone_number_title"),
                        Phone.Replace("+", ""),
                        12);

                // A blank entry unlocks both fields so the operator can switch to a card number.
                if (string.IsNullOrWhiteSpace(Phone))
                {
                    IsPhoneEnabled = true;
                    IsCardNumberEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        public void ShowCardNumberKeyboard()
        {
            try
            {
                // Card numbers are limited to 10 characters and stored exactly as typed.
                CardNumber =
                    KeyboardHelper.ShowKeyboard(
                        _viewManager,
                        ViewModel.Window,
                        CultureHelper.GetCultureString("string_enter_card_number_title"),
                        CardNumber,
                        10);

                if (string.IsNullOrWhiteSpace(CardNumber))
                {
                    IsPhoneEnabled = true;
                    IsCardNumberEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Setting the texts locks fields as a side effect, so the enable flags must be reset last.
        /// </summary>
        public void ClearingInputs()
        {
            Phone = string.Empty;
            CardNumber = string.Empty;
            IsPhoneEnabled = true;
            IsCardNumberEnabled = true;
        }

        /// <summary>
        /// Reopens the action selector with the same order, services and callback.
        /// </summary>
        public void GoToBackPopUp()
        {
            PluginContext.ViewSession.ShowView(() =>
                ActionSelectorView.Generator(
                    _orderId,
                    _viewManager,
                    _operationService,
                    _onError));
        }

        public void ClosePopUp()
        {
            try
            {
                // Cancellation is reported first, and finally closes the session even if the
                // callback throws.
                _onError?.Invoke(new OperationCanceledException());
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        public void GoToUserInfo()
        {
            IOrder order = _operationService.GetOrderById(_orderId);
            // The phone takes precedence over the card number when both hold text.
            if (!string.IsNullOrWhiteSpace(Phone))
            {
                var result = PluginContext.UserClient.GetUserInfo(
                    new KeyValuePair<UserIdParam, object>(
                        UserIdParam.UserPhone,
                        Phone),
                    1);

                // On a missing or non-Ok response the operator sees an error and stays on this
                // popup. Nothing is written to the order.
                if (result.Data is null || result.Data.Status != ResponceStatus.Ok)
                {
                    _operationService.AddErrorMessage(
                        string.Format(
                            CultureHelper.GetCultureString("string_failed_get_user_phone_number_info"),
                            Phone));
                    return;
                }

                // On the phone path, SMS verification follows the config flag and OriginId comes
                // from the service response.
                order.SetCheckinData(
                    new CheckinData
                    {
                        IsNeedSmsVerification = PluginContext.Config.IsEnabledPhoneCheckinSmsVerefication,
                        UserPhone = Phone,
                        OriginId = result.Data.OriginUserId,
                        TotalPoints = result.Data.Points.Confirmed,
                        FirstName = result.Data.FirstName,
                        MiddleName = result.Data.MiddleName,
                    },
                    _operationService);
            }
            else if (!string.IsNullOrWhiteSpace(CardNumber))
            {
                var result = PluginContext.UserClient.GetUserInfo(
                    new KeyValuePair<UserIdParam, object>(
                        UserIdParam.OriginUserId,
                        CardNumber),
                    1);

                if (result.Data is null || result.Data.Status != ResponceStatus.Ok)
                {
                    _operationService.AddErrorMessage(
                        string.Format(
                            CultureHelper.GetCultureString("string_failed_get_user_card_number_info"),
                            CardNumber));
                    return;
                }

                // Card lookups never request SMS verification. Here the phone comes from the
                // response and the typed card number is stored as OriginId.
                order.SetCheckinData(
                    new CheckinData
                    {
                        IsNeedSmsVerification = false,
                        UserPhone = result.Data.Phone,
                        OriginId = CardNumber,
                        TotalPoints = result.Data.Points.Confirmed,
                        FirstName = result.Data.FirstName,
                        MiddleName = result.Data.MiddleName,
                    },
                    _operationService);
            }
            else
            {
                // Neither field is filled, so an error is reported and the popup stays open.
                _operationService.AddErrorMessage(CultureHelper.GetCultureString("string_you_must_enter_phone_or_card_number"));
                return;
            }

            // Reached only after check-in data has been saved on the order.
            PluginContext.ViewSession.ShowView(() =>
                OrderGuestInfoView.Generator(
                    _orderId,
                    _viewManager,
                    _operationService,
                    _onError));
        }
    }
}
