/*
 * Connects the SMS-code popup's bindings to SmsKeyboardModel. It exposes the resend countdown,
 * whether the entered code is correct, the resend button text, the code and the window state. The
 * two flags gate the commands: sending needs the countdown at zero, and confirming needs a correct
 * code.
 */
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Models;
using System.Windows;

namespace SailPlayPlugin.App.Wpf.ViewModels
{
    class SmsKeyboardViewModel: BaseViewModel
    {
        /// <summary>
        /// The `as` cast yields null for a non-matching model, so getters use null-conditional
        /// access.
        /// </summary>
        public new SmsKeyboardModel Model => base.Model as SmsKeyboardModel;

        public int NumberSecondsBeforeSending
        {
            get => Model?.NumberSecondsBeforeSending ?? default;
            set => Model.NumberSecondsBeforeSending = value;
        }
        public bool IsCorrectSmsCode
        {
            get => Model?.IsCorrectSmsCode ?? default;
            set => Model.IsCorrectSmsCode = value;
        }
        public string ResendButtonText
        {
            get => Model?.ResendButtonText;
            set => Model.ResendButtonText = value;
        }
        public string Code
        {
            get => Model?.Code;
            set => Model.Code = value;
        }
        public WindowState WindowState
        {
            // Without a model this reads default(WindowState), which is WindowState.Normal.
            get => Model?.WindowState ?? default;
            set => Model.WindowState = value;
        }

        /// <summary>
        /// Enabled only when the countdown is 0 and the code is not yet confirmed. For example,
        /// with 30 seconds left the button stays disabled.
        /// </summary>
        public RelayCommand SendCodeButtonCommand =>
            new RelayCommand(_ => Model?.SendSmsCode(), _ => NumberSecondsBeforeSending == 0 && !IsCorrectSmsCode);
        /// <summary>
        /// The keyboard is opened through the model's ShowPromocodeKeyboard, the name the model
        /// uses.
        /// </summary>
        public RelayCommand ShowSmsCodeKeyboardCommand =>
            new RelayCommand(_ => Model?.ShowPromocodeKeyboard());
        /// <summary>
        /// Cancel and Ok are mutually exclusive: IsCorrectSmsCode enables exactly one of them.
        /// </summary>
        public RelayCommand CancelCommand =>
            new RelayCommand(_ => Model?.Cancel(), _ => !IsCorrectSmsCode);
        public RelayCommand OkCommand =>
            new RelayCommand(_ => Model?.Ok(), _ => IsCorrectSmsCode);

        public SmsKeyboardViewModel()
        {
            // A model already set by the base class is kept, otherwise a default one is created.
            base.Model = base.Model ?? new SmsKeyboardModel();
        }
    }
}
