/*
 * Backs the popup that issues a new card to a guest. The guest's phone is confirmed by an SMS
 * code, and a card number is entered through an on-screen keyboard. Properties read through to the
 * attached NewCardModel with null, false or zero fallbacks and write into it directly. Commands
 * pass button presses on to the model. Issuing the card requires both a confirmed code and a
 * ten-character card number, checked each time the command's predicate runs.
 */
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Models;

namespace SailPlayPlugin.App.Wpf.ViewModels
{
    internal class NewCardViewModel : BaseViewModel
    {
        /// <summary>
        /// Null when the base model is not a NewCardModel; every setter in this class dereferences
        /// it without a check.
        /// </summary>
        public NewCardModel Model => base.Model as NewCardModel;

        /// <summary>
        /// Корректен ли код подтверждения
        /// </summary>
        public bool IsCorrectSmsCode
        {
            get => Model?.IsCorrectSmsCode ?? false;
            set => Model.IsCorrectSmsCode = value;
        }
        /// <summary>
        /// Время в секундах, через которое можно запросить еще один смс код
        /// </summary>
        public int NumberSecondsBeforeSending
        {
            get => Model?.NumberSecondsBeforeSending ?? 0;
            set => Model.NumberSecondsBeforeSending = value;
        }
        /// <summary>
        /// Номер телефона
        /// </summary>
        public string Phone
        {
            get => Model?.Phone;
            set => Model.Phone = value;
        }
        /// <summary>
        /// Смс код
        /// </summary>
        public string Code
        {
            get => Model?.Code;
            set => Model.Code = value;
        }
        /// <summary>
        /// Номер карты
        /// </summary>
        public string CardNumber
        {
            get => Model?.CardNumber;
            set => Model.CardNumber = value;
        }
        /// <summary>
        /// Текст кнопки отправки смс
        /// </summary>
        public string ResendButtonText
        {
            get => Model?.ResendButtonText;
            set => Model.ResendButtonText = value;
        }
        /// <summary>
        /// Можно ли отправить sms еще раз
        /// </summary>
        public bool CanSendSms => Model?.CanSendSms ?? false;

        #region Команды
        /// <summary>
        /// Закрыть
        /// </summary>
        public RelayCommand CloseCommand
        {
            get
            {
                return new RelayCommand(obj =>
                {
                    Model?.ClosePopUp();
                }, obj => true);
            }
        }
        
        /// <summary>
        /// Keyboard commands are created anew on each read and are always executable; with no model
        /// they do nothing.
        /// </summary>
        public RelayCommand ShowPhoneKeyboardCommand
        {
            get
            {
                return new RelayCommand(obj =>
                {
                    Model?.ShowPhoneKeyboard();
                }, obj => true);
            }
        }

        public RelayCommand ShowSmsCodeKeyboardCommand
        {
            get
            {
                return new RelayCommand(obj =>
                {
                    Model?.ShowSmsCodeKeyboard();
                }, obj => true);
            }
        }

        public RelayCommand ShowCardNumberKeyboardCommand
        {
            get
            {
                return new RelayCommand(obj =>
                {
                    Model?.ShowCardNumberKeyboard();
                }, obj => true);
            }
        }

        public RelayCommand ClearingInputCommand
        {
            get
            {
                // Offered only while Phone is non-empty; a null or empty phone disables clearing.
                return new RelayCommand(obj =>
                {
                    Model?.ClearingInput();
                }, obj => !string.IsNullOrEmpty(Phone));
            }
        }
        /// <summary>
        /// Назад
        /// </summary>
        public RelayCommand BackCommand
        {
            get
            {
                // Disabled when there is no model or when its _orderId is null.
                return new RelayCommand(obj =>
                {
                    Model?.GoToBack();
                }, obj => Model?._orderId != null);
            }
        }
        /// <summary>
        /// Команда отправки смс на телефон
        /// </summary>
        public RelayCommand SendCodeButtonCommand
        {
            get
            {
                // No can-execute predicate is supplied, so CanSendSms does not gate this command.
                return new RelayCommand(obj =>
                {
                    Model?.SendSmsCode();
                });
            }
        }

        /// <summary>
        /// Requires a correct SMS code and a card number of exactly ten characters. "1234567890"
        /// passes and "123456789" fails. A null CardNumber makes the null-conditional Length null,
        /// which never equals 10.
        /// </summary>
        public RelayCommand RegButtonCommand
        {
            get
            {
                return new RelayCommand(obj =>
                {
                    Model?.NewCardRegistration();
                }, obj => IsCorrectSmsCode && CardNumber?.Length == 10);
            }
        }

        #endregion

        /// <summary>
        /// Creates an empty NewCardModel only when the base class has no model yet.
        /// </summary>
        public NewCardViewModel()
        {
            base.Model = base.Model ?? new NewCardModel();
        }
    }

}
