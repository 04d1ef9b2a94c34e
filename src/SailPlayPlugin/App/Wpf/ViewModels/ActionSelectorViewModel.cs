/*
 * Backs the action-selection popup. Each command property wraps one navigation call on the
 * attached ActionSelectorModel: opening the registration, new-card, check-in, promo-code or
 * payment-editor popup, or closing the popup. Every getter builds a fresh RelayCommand whose
 * can-execute predicate always returns true.
 */
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Models;

namespace SailPlayPlugin.App.Wpf.ViewModels
{
    public class ActionSelectorViewModel : BaseViewModel
    {

        /// <summary>
        /// Yields null when the base model is not an ActionSelectorModel. The command handlers
        /// below call it without a null check, so they require a model of that type to be attached.
        /// </summary>
        public ActionSelectorModel Model => base.Model as ActionSelectorModel;

        public RelayCommand GuestRegistrationCommand
        {
            get
            {
                return new RelayCommand(obj =>
                {
                    Model.GoToRegistrationPopUp();
                }, obj => true);
            }
        }

        public RelayCommand NewCardCommand
        {
            get
            {
                return new RelayCommand(obj =>
                {
                    Model.GoToNewCardPopUp();
                }, obj => true);
            }
        }

        public RelayCommand CheckinCommand
        {
            get
            {
                return new RelayCommand(obj =>
                {
                    Model.GoToCheckInPopUp();
                }, obj=> true);
            }
        }

        public RelayCommand PromocodeCommand
        {
            get
            {
                return new RelayCommand(obj =>
                {
                    Model.GoToPromocodePopUp();
                }, obj => true);
            }
        }

        public RelayCommand PaymentEditorCommand
        {
            get
            {
                return new RelayCommand(obj =>
                {
                    Model.GoToPaymentEditor();
                }, obj => true);
            }
        }

        public RelayCommand ClosePopUpCommand
        {
            get
            {
                return new RelayCommand(obj =>
                {
                    Model.ClosePopUp();
                }, obj => true);
            }
        }
    }
}
