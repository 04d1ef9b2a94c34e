/*
 * Backs the SMS confirmation dialog. SendSmsCode asks the sender client to text a code, keeps the
 * returned code and starts a 30-second countdown on a background task; each typed Code is compared
 * with the kept code locally. Ok and Cancel pass the result to the callback and close the window.
 * The countdown value is shared by the UI thread and the task under _countdownLock, and _countdown
 * marks which task owns it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Awesome.Iiko.SailPlayClients.Enums;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Extensions;
using SailPlayPlugin.App.Helpers;
using SailPlayPlugin.App.Wpf.Base;
using Serilog;

namespace SailPlayPlugin.App.Wpf.Models
{
    internal class SmsKeyboardModel : BaseModel
    {
        private const string SendSmsButtonDefaultText = "Отправить\nСМС код";
        private readonly string _phone;
        private readonly IViewManager _viewManager;
        private readonly IOperationService _operationService;
        private readonly Action<bool> _onValueChange;
        /// <summary>
        /// Null until a send succeeds, so no typed code matches before that.
        /// </summary>
        private string _sendedSmsCode;
        private readonly object _countdownLock = new object();
        /// <summary>
        /// A new object per send; a countdown task stops once this no longer holds its own object.
        /// </summary>
        private object _countdown;

        private int _numberSecondsBeforeSending;
        public int NumberSecondsBeforeSending
        {
            get => _numberSecondsBeforeSending;
            set
            {
                // Text and value change together under the lock; the task's decrement takes the
                // same lock again, which Monitor allows on one thread.
                lock (_countdownLock)
                {
                    // 30 shows '30 сек.'; 0 restores the send text.
                    ResendButtonText = value > 0 ? $"{value} сек." : SendSmsButtonDefaultText;
                    SetProperty(ref _numberSecondsBeforeSending, value);
                }
            }
        }

        private bool _isCorrectSmsCode;
        public bool IsCorrectSmsCode
        {
            get => _isCorrectSmsCode;
            set => SetProperty(ref _isCorrectSmsCode, value);
        }

        private string _resendButtonText = SendSmsButtonDefaultText;
        public string ResendButtonText
        {
            get => _resendButtonText;
            set => SetProperty(ref _resendButtonText, value);
        }

        private string _code = string.Empty;
        public string Code
        {
            get => _code;
            set
            {
                SetProperty(ref _code, value);
                // Correct only when non-empty and equal to the kept code.
                IsCorrectSmsCode = !string.IsNullOrEmpty(_code) && _code == _sendedSmsCode;
                if (IsCorrectSmsCode)
                {
                    _operationService.AddNotificationMessage("Код подтвержден");
                    // A confirmed code ends the countdown at 0; the task sees 0 and stops.
                    NumberSecondsBeforeSending = 0;
                }
                else if (_code?.Length == 4)
                {
                    // Reported only for a wrong code four characters long; shorter input stays
                    // silent.
                    _operationService.AddErrorMessage("Неверный СМС код");
                }
            }
        }

        private WindowState _windowState;
        public WindowState WindowState
        {
            get => _windowState;
            set => SetProperty(ref _windowState, value);
        }

        public SmsKeyboardModel() { }

        public SmsKeyboardModel(string phone, IViewManager viewManager, IOperationService operationService, Action<bool> onValueChange)
        {
            _phone = phone;
            _viewManager = viewManager;
            _operationService = operationService;
            _onValueChange = onValueChange;
        }

        public void SendSmsCode()
        {
            try
            {
                var smsCode = PluginContext.SenderClient.SendSmsCode(_phone).Data;
                // A failed send keeps any earlier code and countdown.
                if (smsCode?.Status != ResponceStatus.Ok)
                {
                    _operationService.AddErrorMessage("Смс код не был отправлен");
                    return;
                }

                _operationService.AddNotificationMessage("Смс код отправлен");
                _sendedSmsCode = smsCode.SmsCode;
                // A new owner object is set before the reset to 30, so an older task returns at
                // its next tick.
                var countdown = _countdown = new object();
                NumberSecondsBeforeSending = 30;
                Task.Run(() =>
                {
                    // One tick per second, about 30 seconds from 30 to 0; Math.Max keeps the value
                    // from going below 0.
                    while (NumberSecondsBeforeSending > 0)
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(1));
                        lock (_countdownLock)
                        {
                            // A confirmed code's reset stays, and a newer SMS's countdown goes on alone.
                            if (countdown != _countdown)
                            {
                                return;
                            }
                            NumberSecondsBeforeSending = Math.Max(0, NumberSecondsBeforeSending - 1);
                        }
                    }
                });
            }
            catch (Exception e)
            {
                // Exceptions are only logged; the operator sees no message.
                Log.Error(e, e.Message);
            }
        }

        public void ShowPromocodeKeyboard()
        {
            // At most four characters.
            Code = _viewManager.ShowKeyboard(ViewModel.Window, "Введите код из СМС", Code, 4);
        }

        public void Ok() => Finish(IsCorrectSmsCode);

        public void Cancel() => Finish(false);

        private void Finish(bool isCorrectSmsCode)
        {
            // The callback runs before the window closes; Cancel always reports false.
            _onValueChange?.Invoke(isCorrectSmsCode);
            ViewModel.Window.Close();
        }
    }
}
