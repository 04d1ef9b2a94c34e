/*
 * Runs a screen that issues a new card to a guest whose phone already has an account. The phone is
 * first confirmed by an SMS code typed on on-screen keyboards, and a background 30-second
 * countdown blocks resending while it runs. The worker shares the seconds field with the UI under
 * a lock, and changing the phone resets both the code and the countdown. NewCardRegistration needs
 * a confirmed code and an existing account for the phone. It creates a separate account for the
 * card number and merges it into the phone's account. With an order it attaches the refreshed
 * account as check-in data, then opens either the order's guest info or the guest profile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

using Awesome.Iiko.SailPlayClients.Enums;
using Awesome.Iiko.SailPlayClients.Models;
using Awesome.Iiko.SailPlayClients.Params;
using Awesome.Iiko.SailPlayClients.ResponceContent;

using Resto.Front.Api;
using Resto.Front.Api.UI;

using RestSharp;

using SailPlayPlugin.App.Extensions;
using SailPlayPlugin.App.Helpers;
using SailPlayPlugin.App.Models;
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Views;

using Serilog;

namespace SailPlayPlugin.App.Wpf.Models
{
	internal class NewCardModel : BaseModel
	{
		private const string SendSmsButtonDefaultText = "Отправить\nСМС код";
		/// <summary>
		/// Null means no order: GoToBack closes the window, and NewCardRegistration skips the
		/// check-in and always opens the guest profile.
		/// </summary>
		public readonly Guid? _orderId;
		private readonly IViewManager _viewManager;
		private readonly IOperationService _operationService;
		private readonly Action<Exception> _onError;
		
		private bool _isCorrectSmsCode;
		public bool IsCorrectSmsCode
		{
			get => _isCorrectSmsCode;
			set
			{
				_isCorrectSmsCode = value;
				OnPropertyChanged(nameof(IsCorrectSmsCode));
			}
		}

		private int _numberSecondsBeforeSending;
		public int NumberSecondsBeforeSending
		{
			get => _numberSecondsBeforeSending;
			set
			{
				// The countdown worker writes this from a background thread and checks and
				// decrements it under the same lock. Example: 12 shows "12 сек."; 0 restores the
				// default caption.
				lock (_countdownLock)
				{
					_numberSecondsBeforeSending = value;
					ResendButtonText = _numberSecondsBeforeSending > 0
						? $"{_numberSecondsBeforeSending} сек."
						: SendSmsButtonDefaultText;
					OnPropertyChanged(nameof(NumberSecondsBeforeSending));
					OnPropertyChanged(nameof(CanSendSms));
				}
			}
		}
		
		private string _phone;
		public string Phone
		{
			get => _phone;
			set
			{
				_phone = value;
				// Switching numbers clears the countdown, the stored sent code and the entered
				// code, so a code sent to the old number can never confirm the new one.
				NumberSecondsBeforeSending = 0;
				_sendedSmsCode = string.Empty;
				Code = string.Empty;
				OnPropertyChanged(nameof(CanSendSms));
				OnPropertyChanged(nameof(Phone));
			}
		}

		private string _code;
		public string Code
		{
			get => _code;
			set
			{
				_code = value;
				// Confirmation is dropped on every edit. Only four-character input is checked, and
				// a match stops the countdown so the worker exits at its next tick.
				IsCorrectSmsCode = false;
				if (_code?.Length == 4)
				{
					if (_code == _sendedSmsCode)
					{
						_operationService.AddNotificationMessage("Код подтвержден");
						IsCorrectSmsCode = true;
						NumberSecondsBeforeSending = 0;
					}
					else
					{
						_operationService.AddErrorMessage("Неверный СМС код");
						IsCorrectSmsCode = false;
					}
				}
				OnPropertyChanged(nameof(Code));
			}
		}
		
		private string _cardNumber;
		public string CardNumber
		{
			get => _cardNumber;
			set
			{
				_cardNumber = value;
				OnPropertyChanged(nameof(CardNumber));
			}
		}
		
		private string _resendButtonText;
		public string ResendButtonText
		{
			get => _resendButtonText;
			set
			{
				_resendButtonText = value;
				OnPropertyChanged(nameof(ResendButtonText));
			}
		}

		/// <summary>
		/// A null phone makes the length test false; ten characters is the minimum before a send is
		/// offered.
		/// </summary>
		public bool CanSendSms => _numberSecondsBeforeSending == 0 && !IsCorrectSmsCode && _phone?.Length >= 10;


		private string _sendedSmsCode;
		private BackgroundWorker _sendCodeBackgroundWorker;
		private readonly object _countdownLock = new object();

		public NewCardModel() { }

		public NewCardModel(
			Guid? orderId,
			IViewManager viewManager,
			IOperationService operationService,
			Action<Exception> onError)
		{
			_orderId = orderId;
			_viewManager = viewManager;
			_operationService = operationService;
			_onError = onError;

			_numberSecondsBeforeSending = 0;

			_phone = string.Empty;
			_code = string.Empty;
			_cardNumber = string.Empty;
			_resendButtonText = SendSmsButtonDefaultText;
		}


		public void ClosePopUp()
		{
			try
			{
				// Cancellation reaches the caller through _onError, and the finally closes the
				// session even if that callback throws.
				_onError?.Invoke(new OperationCanceledException());
			}
			finally
			{
				PluginContext.ViewSession.Close();
			}
		}

		public void ShowPhoneKeyboard()
		{
			try
			{
				// Plus signs are stripped before editing. The Phone setter then resets code and
				// countdown for the returned value.
				Phone = _viewManager.ShowKeyboard(ViewModel.Window, "Введите номер телефона",
					Phone.Replace("+", ""), 12);
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
			}
		}

		public void ShowSmsCodeKeyboard()
		{
			try
			{
				Code = _viewManager.ShowKeyboard(ViewModel.Window, "Введите код из СМС", Code, 4);
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
			}
		}

		public void ShowCardNumberKeyboard()
		{
			try
			{
				CardNumber = _viewManager.ShowKeyboard(ViewModel.Window, "Введите номер карты", CardNumber, 10);
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
			}
		}
		
		public void ClearingInput()
		{
			Phone = string.Empty;
		}

		public void GoToBack()
		{
			if (_orderId is null)
			{
				ViewModel.Window.Close();
				return;
			}
			PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(_orderId.Value, _viewManager, _operationService ,_onError));
		}
		
		public void NewCardRegistration()
		{
			try
			{
				if (!IsCorrectSmsCode)
				{
					_operationService.AddErrorMessage("Номер телефона не подтвержден СМС кодом");
					return;
				}

				var userResponce = PluginContext.UserClient.GetUserInfo(
					new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, _phone), 1).Data;

				// A card is only issued to an existing account, so a missing or non-Ok lookup
				// stops here and asks for registration.
				if (userResponce?.Status != ResponceStatus.Ok)
				{
					_operationService.AddErrorMessage($"Не найден аккаунт для номера {_phone}. Необходимо зарегистрировать гостя.");
					return;
				}

				// The card first gets its own account. A null or non-Ok result is reported as the
				// card number being taken.
				var numberCardResponce = PluginContext.UserClient.CreateUser(
					new()
					{
						{ UserIdParam.OriginUserId, _cardNumber }
					}).Data;
				
				if (numberCardResponce is null || numberCardResponce.Status != ResponceStatus.Ok)
				{
					_operationService.AddErrorMessage($"Номер карты {_cardNumber} уже занят.");
					return;
				}

				// Merges the card's account into the account found by phone.
				var mergeUsers = PluginContext.UserClient.MergeUsers(
					new KeyValuePair<FromUserParam, object>(FromUserParam.FromOid, _cardNumber),
					new KeyValuePair<ToUserParam, object>(ToUserParam.ToPhone, _phone)).Data;
				
				if (mergeUsers?.Status != ResponceStatus.Ok)
				{
					_operationService.AddErrorMessage("Не удалось зарегистрировать новую карту гостя");
					return;
				}

				userResponce = mergeUsers;
				
				_operationService.AddNotificationMessage("Новая карта зарегистрирована");
				
				if (_orderId != null)
				{
					var order = _operationService.GetOrderById(_orderId.Value);
					
					// The account is read again after the merge, so the check-in carries its
					// current id, confirmed points and names.
					userResponce = PluginContext.UserClient.GetUserInfo(
						new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, _phone), 1).Data;
					if (userResponce?.Status != ResponceStatus.Ok)
					{
						_operationService.AddErrorMessage("Не удалось получить информацию о госте");
						return;
					}
					
					order.SetCheckinData(
						new CheckinData
						{
							IsNeedSmsVerification = false,
							UserPhone = _phone,
							OriginId = userResponce.OriginUserId,
							TotalPoints = userResponce.Points.Confirmed,
							FirstName = userResponce.FirstName,
							MiddleName = userResponce.MiddleName,
						}, _operationService);
				}

				// Example: with an order and first, last and middle names all non-blank, the
				// order's guest info opens; with no order or any blank name, the guest profile
				// opens.
				if (_orderId != null && !string.IsNullOrWhiteSpace(userResponce.FirstName) 
				    && !string.IsNullOrWhiteSpace(userResponce.LastName) 
				    && !string.IsNullOrWhiteSpace(userResponce.MiddleName))
				{
					PluginContext.ViewSession.ShowView(() =>
						OrderGuestInfoView.Generator(
							_orderId.Value,
							_viewManager,
							_operationService,
							_onError));
				}
				else
				{
					PluginContext.ViewSession.ShowView(() =>
						GuestProfileView.Generator(_phone, _orderId,
							_viewManager,
							_operationService,
							_onError));
				}
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
				_operationService.AddErrorMessage($"Неудалось выдать новую карту. {e.Message}");
			}
		}
		
		public void SendSmsCode()
		{
			try
			{
				// Only an Ok response stores the code and starts a new worker. Making it current
				// ends any older worker's countdown at its next tick.
				var smsCode = PluginContext.SenderClient.SendSmsCode(_phone).Data;

				if (smsCode is { Status: ResponceStatus.Ok })
				{
					_operationService.AddNotificationMessage("Смс код отправлен");
					_sendedSmsCode = smsCode.SmsCode;
					_sendCodeBackgroundWorker = new BackgroundWorker();
					_sendCodeBackgroundWorker.DoWork += SendCodeBackgroundWorkerAction;
					_sendCodeBackgroundWorker.RunWorkerAsync();
				}
				else
				{
					_operationService.AddErrorMessage("Смс код не был отправлен");
				}
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
			}
		}

		public void SendCodeBackgroundWorkerAction(object sender, DoWorkEventArgs e)
		{
			try
			{
				// Counts down from 30 about once a second, so resending is re-enabled after
				// roughly 30 seconds unless a reset ends it sooner.
				NumberSecondsBeforeSending = 30;
				while (NumberSecondsBeforeSending > 0 || e.Cancel)
				{
					Thread.Sleep(TimeSpan.FromSeconds(1));
					lock (_countdownLock)
					{
						// A reset (new phone, confirmed code) or a newer SMS's worker ends this countdown.
						if (sender != _sendCodeBackgroundWorker || NumberSecondsBeforeSending == 0)
						{
							return;
						}
						NumberSecondsBeforeSending--;
					}
				}
			}
			catch (Exception exception)
			{
				Log.Error(exception, exception.Message);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only the most recent worker is held, so it alone is disposed.
				_sendCodeBackgroundWorker?.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
