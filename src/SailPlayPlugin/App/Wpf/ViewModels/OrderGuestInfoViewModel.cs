/*
 * Connects the order guest-info popup's bindings to OrderGuestInfoModel. It exposes the guest's
 * contact data, points and promocode state, product and marketing collections, and paged order and
 * points history. Four sections (guest info, order history, points history, privileges) are
 * switched through their Visibility properties, and each section's select command is disabled
 * while that section is showing. Getters return null, zero, false or Hidden when no model is
 * present. Setters and commands forward to the model, which holds all state and logic.
 */
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Models;
using System;
using System.Collections.ObjectModel;
using SailPlayPlugin.App.Models;
using Resto.Front.Api;
using System.Windows;

namespace SailPlayPlugin.App.Wpf.ViewModels
{
    public class OrderGuestInfoViewModel: BaseViewModel
    {
        /// <summary>
        /// The `as` cast yields null for a non-matching model, which is why the getters use
        /// null-conditional access.
        /// </summary>
        public new OrderGuestInfoModel Model => base.Model as OrderGuestInfoModel;

        public IOperationService OperationService => Model?.OperationService;
        /// <summary>
        /// Guid.Empty stands for the case where no model is present.
        /// </summary>
        public Guid OrderId => Model?.OrderId ?? Guid.Empty;

        public string Phone
        {
            get => Model?.Phone;
            set => Model.Phone = value;
        }
        public string Name
        {
            get => Model?.Name;
            set => Model.Name = value;
        }
        public string Tags
        {
            get => Model?.Tags;
            set => Model.Tags = value;
        }
        public string Promocode
        {
            get => Model?.Promocode;
            set => Model.Promocode = value;
        }
        public int Points
        {
            // Without a model, both Points and Balance read as 0.
            get => Model?.Points ?? 0;
            set => Model.Points = value;
        }
        public int Balance
        {
            get => Model?.Balance ?? 0;
            set => Model.Balance = value;
        }
        public bool IsPointsActivated
        {
            get => Model?.IsPointsActivated ?? false;
            set => Model.IsPointsActivated = value;
        }
        public bool IsPromocodeActivated
        {
            get => Model?.IsPromocodeActivated ?? false;
            set => Model.IsPromocodeActivated = value;
        }
        /// <summary>
        /// The fallback Hidden keeps the element's layout space, unlike Collapsed.
        /// </summary>
        public Visibility EnabledBonusWriteOff
        {
            get => Model?.EnabledBonusWriteOff ?? Visibility.Hidden;
            set => Model.EnabledBonusWriteOff = value;
        }
        public Visibility GuestInfoVisibility
        {
            get => Model?.GuestInfoVisibility ?? Visibility.Hidden;
            set => Model.GuestInfoVisibility = value;
        }
        public Visibility OrdersHistoryVisibility
        {
            get => Model?.OrdersHistoryVisibility ?? Visibility.Hidden;
            set => Model.OrdersHistoryVisibility = value;
        }
        public Visibility PointsHistoryVisibility
        {
            get => Model?.PointsHistoryVisibility ?? Visibility.Hidden;
            set => Model.PointsHistoryVisibility = value;
        }
        public Visibility PrivilegeVisibility
        {
            get => Model?.PrivilegeVisibility ?? Visibility.Hidden;
            set => Model.PrivilegeVisibility = value;
        }
        /// <summary>
        /// Replacing the collection goes through the model. Item changes are seen through
        /// ObservableCollection notifications.
        /// </summary>
        public ObservableCollection<Product> FavoriteProductCollection
        {
            get => Model?.FavoriteProductCollection;
            set => Model.FavoriteProductCollection = value;
        }
        public ObservableCollection<Product> RecommendationProductCollection
        {
            get => Model?.RecommendationProductCollection;
            set => Model.RecommendationProductCollection = value;
        }
        public ObservableCollection<MarketingAction> PersonalActionCollection
        {
            get => Model?.PersonalActionCollection;
            set => Model.PersonalActionCollection = value;
        }
        /// <summary>
        /// These collections are read-only here and are filled by the model.
        /// </summary>
        public ObservableCollection<OrderHistory> OrdersHistoryView => Model?.OrdersHistoryView;
        public ObservableCollection<PointsHistory> PointsHistoryView => Model?.PointsHistoryView;
        public ObservableCollection<PrivilegeItem> PrivilegeItemCollection => Model?.PrivilegeItemCollection;
        /// <summary>
        /// Page indexes have no setter and change only through the Up/Down commands below. Without
        /// a model they read as 0.
        /// </summary>
        public int OrdersHistoryIndexView => Model?.OrdersHistoryIndexView ?? 0;
        public int PointsHistoryIndexView => Model?.PointsHistoryIndexView ?? 0;

        /// <summary>
        /// Unlike the other commands, this one reads Model without a null check and binds its
        /// method groups when the property is read, so it requires a model. The string command
        /// parameter goes to both AddProduct and CanAddProduct.
        /// </summary>
        public RelayCommand<string> AddProductCommand =>
            new RelayCommand<string>(Model.AddProduct, Model.CanAddProduct);
        public RelayCommand BackCommand =>
            new RelayCommand(_ => Model?.GoToBack());
        public RelayCommand CloseCommand =>
            new RelayCommand(_ => Model?.ClosePopUp());
        public RelayCommand PayCommand =>
            new RelayCommand(_ => Model?.GoToPaymentEditor());
        public RelayCommand PointsKeyboardCommand =>
            new RelayCommand(_ => Model?.ShowPointsKeyboard());
        public RelayCommand PromocodeKeyboardCommand =>
            new RelayCommand(_ => Model?.ShowPromocodeKeyboard());
        public RelayCommand PointsActivateCommand =>
            new RelayCommand(_ => Model?.PointsActivate());
        /// <summary>
        /// ClearPoints and RemovePromocode have no Command suffix, so bindings must use exactly
        /// these names.
        /// </summary>
        public RelayCommand ClearPoints =>
            new RelayCommand(_ => Model?.ClearPoints());
        public RelayCommand PromocodeActivateCommand =>
            new RelayCommand(_ => Model?.PromocodeActivate());
        public RelayCommand RemovePromocode =>
            new RelayCommand(_ => Model?.RemovePromocode());
        /// <summary>
        /// Disabled while its section is already Visible. For example, once GuestInfoVisibility is
        /// Visible, GuestInfoSelectCommand cannot execute until another section is selected.
        /// </summary>
        public RelayCommand GuestInfoSelectCommand =>
            new RelayCommand(_ => Model?.GuestInfoSelect(), _ => GuestInfoVisibility != Visibility.Visible);
        /// <summary>
        /// The Up/Down commands have no can-execute check, so any bounds on the index are up to the
        /// model.
        /// </summary>
        public RelayCommand UpOrdersHistoryIndexViewCommand =>
            new RelayCommand(_ => Model?.UpOrdersHistoryIndexView());
        public RelayCommand DownOrdersHistoryIndexViewCommand =>
            new RelayCommand(_ => Model?.DownOrdersHistoryIndexView());
        public RelayCommand OrdersHistorySelectCommand =>
            new RelayCommand(_ => Model?.OrdersHistorySelect(), _ => OrdersHistoryVisibility != Visibility.Visible);
        public RelayCommand UpPointsHistoryIndexViewCommand =>
            new RelayCommand(_ => Model?.UpPointsHistoryIndexView());
        public RelayCommand DownPointsHistoryIndexViewCommand =>
            new RelayCommand(_ => Model?.DownPointsHistoryIndexView());
        public RelayCommand PointsHistorySelectCommand =>
            new RelayCommand(_ => Model?.PointsHistorySelect(), _ => PointsHistoryVisibility != Visibility.Visible);
        public RelayCommand PrivilegeSelectCommand =>
            new RelayCommand(_ => Model?.PrivilegeSelect(), _ => PrivilegeVisibility != Visibility.Visible);

        public OrderGuestInfoViewModel()
        {
            // A model already set by the base class is kept, otherwise a default one is created.
            base.Model = base.Model ?? new OrderGuestInfoModel();
        }
    }
}
