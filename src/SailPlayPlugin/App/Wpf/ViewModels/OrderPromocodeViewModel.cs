/*
 * Connects the promocode popup's bindings to OrderPromocodeModel. It exposes the entered code,
 * whether it has been applied and the apply button's text. Commands forward to the model and are
 * gated on a non-empty code or on an applied code.
 */
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Models;

namespace SailPlayPlugin.App.Wpf.ViewModels
{
    class OrderPromocodeViewModel: BaseViewModel
    {
        public new OrderPromocodeModel Model => base.Model as OrderPromocodeModel;

        public string Promocode
        {
            get => Model?.Promocode;
            set => Model.Promocode = value;
        }
        public bool IsPromoCodeApplied
        {
            get => Model?.IsPromoCodeApplied ?? false;
            set => Model.IsPromoCodeApplied = value;
        }
        public string PromocodeButtonText
        {
            get => Model?.PromocodeButtonText;
            set => Model.PromocodeButtonText = value;
        }

        /// <summary>
        /// IsNullOrEmpty treats a code of only spaces as present, so clear and apply are enabled
        /// for " ".
        /// </summary>
        public RelayCommand ClearingInputCommand => new RelayCommand(obj => Model?.ClearingInput(), obj => !string.IsNullOrEmpty(Promocode));
        public RelayCommand ApplyPromocodeCommand => new RelayCommand(obj => Model?.ApplyPromocode(), obj => !string.IsNullOrEmpty(Promocode));
        public RelayCommand ShowPromocodeKeyboardCommand => new RelayCommand(obj => Model?.ShowPromocodeKeyboard());
        public RelayCommand BackCommand => new RelayCommand(obj => Model?.GoToBackPopUp());
        public RelayCommand CloseCommand => new RelayCommand(obj => Model?.ClosePopUp());
        /// <summary>
        /// Payment becomes available only after the model reports the code as applied.
        /// </summary>
        public RelayCommand PayCommand => new RelayCommand(_ => Model?.GoToPaymentEditor(), obj => IsPromoCodeApplied);

        public OrderPromocodeViewModel()
        {
            // A model already set by the base class is kept, otherwise a default one is created.
            base.Model = base.Model ?? new OrderPromocodeModel();
        }
    }
}
