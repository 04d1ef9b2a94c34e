/*
 * Edits a loyalty guest's profile, looked up by phone number. The constructor loads first, last
 * and middle names, gender and birth date from PluginContext.UserClient, and the keyboard methods
 * let the operator change them. The birth date is kept as eight digits in day-month-year order,
 * and CorrectBirthDate converts it to year-month-day for the service. Save pushes all fields back
 * with UpdateUser. When an order id is present it then fetches the user again and attaches the
 * resulting CheckinData to that order before opening OrderGuestInfoView; without one it just
 * closes the session. A failed request adds an error message and leaves the popup open.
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
    internal class GuestProfileModel : BaseModel
    {
        /// <summary>
        /// Identifier for every lookup and update; it never changes after construction.
        /// </summary>
        private readonly string _phone;
        /// <summary>
        /// Optional: without it, Save only updates the profile and closes.
        /// </summary>
        private readonly Guid? _orderId;
        private readonly IViewManager _viewManager;
        private readonly IOperationService _operationService;
        private readonly Action<Exception> _onError;

        /// <summary>
        /// Eight digits in DDMMYYYY order as typed, or empty.
        /// </summary>
        private string _birthDate = string.Empty;

        public string BirthDate
        {
            get => _birthDate;

            set
            {
                if (!_birthDate.Equals(value))
                {
                    _birthDate = value;

                    OnPropertyChanged(nameof(BirthDate));
                }
            }
        }

        /// <summary>
        /// Female is the default and also replaces Gender.None from the service, so loading never
        /// leaves Gender.None in place.
        /// </summary>
        private Gender _gender = Gender.Female;

        public Gender Gender
        {
            get => _gender;

            set
            {
                if (!_gender.Equals(value))
                {
                    _gender = value;

                    OnPropertyChanged(nameof(Gender));
                }
            }
        }

        private string _firstName = string.Empty;

        public string FirstName
        {
            get => _firstName;

            set
            {
                if (!_firstName.Equals(value))
                {
                    _firstName = value;

                    OnPropertyChanged(nameof(FirstName));
                }
            }
        }

        private string _lastName = string.Empty;

        public string LastName
        {
            get => _lastName;

            set
            {
                if (!_lastName.Equals(value))
                {
                    _lastName = value;

                    OnPropertyChanged(nameof(LastName));
                }
            }
        }

        private string _middleName = string.Empty;

        public string MiddleName
        {
            get => _middleName;

            set
            {
                if (!_middleName.Equals(value))
                {
                    _middleName = value;

                    OnPropertyChanged(nameof(MiddleName));
                }
            }
        }

        /// <summary>
        /// Reorders the digits, so "15031990" becomes "1990-03-15". It returns null for a blank
        /// value, and Save then sends that null as the birth date. It reads positions 0 to 7.
        /// </summary>
        public string CorrectBirthDate
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_birthDate))
                    return null;

                var day = string.Join("", _birthDate[0], _birthDate[1]);
                var month = string.Join("", _birthDate[2], _birthDate[3]);
                var year = string.Join("", _birthDate[4], _birthDate[5], _birthDate[6], _birthDate[7]);
                return $"{year}-{month}-{day}";
            }
        }

        public bool IsValidDate
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_birthDate))
                {
                    return false;
                }

                // This length check must come before CorrectBirthDate, which indexes up to
                // position 7.
                if (_birthDate.Length != 8)
                {
                    return false;
                }

                try
                {
                    // Parses the reordered year-month-day text. Non-digit input throws
                    // FormatException and counts as invalid.
                    var date = DateTime.Parse(CorrectBirthDate);
                    var maxDate = DateTimeOffset.Now;

                    // The parsed date is at midnight, so it is valid only if that midnight is
                    // before the current local time. Today passes and any later day fails.
                    return date < maxDate.DateTime;
                }
                catch (FormatException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Leaves the services null and loads nothing.
        /// </summary>
        public GuestProfileModel()
        {
        }

        public GuestProfileModel(
            string phone,
            Guid? orderId,
            IViewManager viewManager,
            IOperationService operationService,
            Action<Exception> onError)
        {
            _phone = phone;
            _orderId = orderId;
            _viewManager = viewManager;
            _operationService = operationService;
            _onError = onError;

            // Loads the stored profile during construction so the form opens pre-filled.
            LoadUserInfo();
        }

        public void ShowBirthDateKeyboard()
        {
            try
            {
                // Limited to 8 characters, matching the DDMMYYYY layout.
                BirthDate = KeyboardHelper.ShowKeyboard(
                    _viewManager,
                    ViewModel.Window,
                    "Введите дату рождения гостя (ДДММГГГГ)",
                    BirthDate,
                    8);

                // An invalid or empty entry shows an error and clears the field. The field
                // therefore holds either nothing or a date that passed validation.
                if (!IsValidDate)
                {
                    _operationService.AddErrorMessage("Введена не корректная дата");
                    BirthDate = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        public void ShowFirstNameKeyboard()
        {
            try
            {
                // All three name fields share a 25-character keyboard limit.
                FirstName = KeyboardHelper.ShowKeyboard(
                    _viewManager,
                    ViewModel.Window,
                    "Введите имя гостя",
                    FirstName,
                    25);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        public void ShowLastNameKeyboard()
        {
            try
            {
                LastName = KeyboardHelper.ShowKeyboard(
                    _viewManager,
                    ViewModel.Window,
                    "Введите фамилию гостя",
                    LastName,
                    25);

            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        public void ShowMiddleNameKeyboard()
        {
            try
            {
                MiddleName = KeyboardHelper.ShowKeyboard(
                    _viewManager,
                    ViewModel.Window,
                    "Введите отчество гостя",
                    MiddleName,
                    25);

            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        public void MaleSelect()
        {
            Gender = Gender.Male;
        }

        public void FemaleSelect()
        {
            Gender = Gender.Female;
        }

        public void ClosePopUp()
        {
            try
            {
                // Same pattern as check-in: report cancellation, then close the session even if
                // the callback throws.
                _onError?.Invoke(new OperationCanceledException());
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        public void Save()
        {
            // All five fields are sent together, keyed by the phone; an empty birth date is sent
            // as null.
            var result = PluginContext.UserClient.UpdateUser(
                new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, _phone),
                new Dictionary<UpdateUserParam, object>
                {
                    { UpdateUserParam.BirthDate, CorrectBirthDate },
                    { UpdateUserParam.LastName, LastName },
                    { UpdateUserParam.FirstName, FirstName },
                    { UpdateUserParam.MiddleName, MiddleName },
                    { UpdateUserParam.Sex, Gender },
                });

            // A null result, missing data or a non-Ok status stops here with an error, and the
            // view stays open.
            if (result?.Data is null || result.Data.Status != ResponceStatus.Ok)
            {
                _operationService.AddErrorMessage("Не удалось сохранить данные пользователя. Вы можете пропустить этот этап");
                return;
            }

            // With no order to attach to, the profile is saved and the popup is closed.
            if (!_orderId.HasValue)
            {
                PluginContext.ViewSession.Close();
                return;
            }

            IOrder order = _operationService.GetOrderById(_orderId.Value);

            // Fetched again after the update to get the origin id and confirmed points for the
            // order.
            result = PluginContext.UserClient.GetUserInfo(
                new KeyValuePair<UserIdParam, object>(
                    UserIdParam.UserPhone,
                    _phone),
                1);

            if (result?.Data is null || result.Data.Status != ResponceStatus.Ok)
            {
                _operationService.AddErrorMessage("Не удалось сохранить данные пользователя. Вы можете пропустить этот этап");
                return;
            }

            // No SMS verification is requested here; the phone is the one the profile was opened
            // with.
            order.SetCheckinData(
                new CheckinData
                {
                    IsNeedSmsVerification = false,
                    UserPhone = _phone,
                    OriginId = result.Data.OriginUserId,
                    TotalPoints = result.Data.Points.Confirmed,
                    FirstName = result.Data.FirstName,
                    MiddleName = result.Data.MiddleName,
                },
                _operationService);

            PluginContext.ViewSession.ShowView(() =>
                OrderGuestInfoView.Generator(
                    _orderId.Value,
                    _viewManager,
                    _operationService,
                    _onError));
        }

        /// <summary>
        /// Called only from the five-argument constructor.
        /// </summary>
        private void LoadUserInfo()
        {
            var result = PluginContext.UserClient.GetUserInfo(
                new KeyValuePair<UserIdParam, object>(
                    UserIdParam.UserPhone,
                    _phone),
                1);

            // On failure the form keeps its defaults: empty texts and Female.
            if (result?.Data is null || result.Data.Status != ResponceStatus.Ok)
            {
                _operationService.AddErrorMessage(
                    "Не удалось получить информацию о пользователе с номером "
                    + _phone);
                return;
            }

            Gender = result.Data.Sex == Gender.None
                ? Gender.Female
                : result.Data.Sex;
            // Null names become empty so the stored strings stay non-null, which the setters'
            // Equals calls rely on.
            FirstName = result.Data.FirstName ?? string.Empty;
            LastName = result.Data.LastName ?? string.Empty;
            MiddleName = result.Data.MiddleName ?? string.Empty;
            // Formatted as ddMMyyyy to match the keyboard entry format and CorrectBirthDate's
            // indexes.
            BirthDate = result.Data.BirthDate?.ToString("ddMMyyyy") ?? string.Empty;
        }
    }
}
