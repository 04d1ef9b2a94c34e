/*
 * Connects the guest check-in popup's WPF bindings to GuestCheckinModel. It passes phone, card
 * number and their enabled flags straight through to the model and wraps the model's actions in
 * commands. Getters fall back to null or false when no model is present.
 */
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Models;

namespace SailPlayPlugin.App.Wpf.ViewModels
{
    class GuestCheckinViewModel: BaseViewModel
    {
        /// <summary>
        /// The `as` cast yields null when the base holds a different model type, and the getters
        /// below rely on that.
        /// </summary>
        public new GuestCheckinModel Model => base.Model as GuestCheckinModel;

        public string Phone
        {
            get => Model?.Phone;
            // Setters dereference Model without a check, so they require a GuestCheckinModel to be
            // present.
            set => Model.Phone = value;
        }
        public string CardNumber
        {
            get => Model?.CardNumber;
            set => Model.CardNumber = value;
        }
        public bool IsPhoneEnabled
        {
            get => Model?.IsPhoneEnabled ?? default;
            set => Model.IsPhoneEnabled = value;
        }
        public bool IsCardNumberEnabled
        {
            get => Model?.IsCardNumberEnabled ?? default;
            set => Model.IsCardNumberEnabled = value;
        }

        /// <summary>
        /// Each read builds a new RelayCommand, so nothing is cached between bindings.
        /// </summary>
        public RelayCommand ShowPhoneKeyboardCommand =>
            new RelayCommand(_ => Model?.ShowPhoneKeyboard());
        public RelayCommand ShowCardNumberKeyboardCommand =>
            new RelayCommand(_ => Model?.ShowCardNumberKeyboard());
        public RelayCommand ClosePopUpCommand =>
            new RelayCommand(_ => Model?.ClosePopUp());
        public RelayCommand ClearingInputCommand =>
           new RelayCommand(_ => Model?.ClearingInputs());
        public RelayCommand GoToBackPopUpCommand =>
           new RelayCommand(_ => Model?.GoToBackPopUp());
        /// <summary>
        /// Enabled when either field has non-blank text. For example, Phone "  " with CardNumber
        /// null leaves it disabled.
        /// </summary>
        public RelayCommand GoToUserInfoCommand =>
           new RelayCommand(_ => Model?.GoToUserInfo(), _ => !string.IsNullOrWhiteSpace(Phone) || !string.IsNullOrWhiteSpace(CardNumber));

        public GuestCheckinViewModel()
        {
            // A model already set by the base class is kept, otherwise a default one is created.
            base.Model = base.Model ?? new GuestCheckinModel();
        }
    }
}
