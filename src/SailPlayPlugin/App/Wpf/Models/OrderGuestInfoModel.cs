/*
 * Backs the guest screen of one order. The constructor loads the checked-in guest's SailPlay
 * profile through PluginContext clients; commands then let the operator pick points and a
 * promocode, switch between four sections and page through history. Points and the promocode each
 * carry an activated flag that any new value clears, so only a confirmed value reaches the order.
 * GoToPaymentEditor drops an unactivated promocode, recalculates actions with retry, and adds
 * gifts and a SailPlay discount capped by the calculation. It then closes the view session, and
 * errors in that step go to the onError callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Awesome.Iiko.SailPlayClients.Enums;
using Awesome.Iiko.SailPlayClients.Params;
using Awesome.Iiko.SailPlayClients.ResponceContent;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Extensions;
using SailPlayPlugin.App.Helpers;
using SailPlayPlugin.App.Models;
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Views;
using Serilog;

namespace SailPlayPlugin.App.Wpf.Models
{
    public class OrderGuestInfoModel : BaseModel
    {
        /// <summary>
        /// Number of rows per history page in ShowPage.
        /// </summary>
        private const int HistoryPageSize = 5;
        private readonly IViewManager _viewManager;
        private readonly Action<Exception> _onError;
        /// <summary>
        /// Full history lists; OrdersHistoryView and PointsHistoryView hold only the page on show.
        /// </summary>
        private List<OrderHistory> _ordersHistory = new List<OrderHistory>();
        private List<PointsHistory> _pointsHistory = new List<PointsHistory>();

        public IOperationService OperationService { get; }
        public Guid OrderId { get; }

        /// <summary>
        /// These properties raise no PropertyChanged. LoadGuestInfo fills them during construction,
        /// and a later assignment would not reach bound controls.
        /// </summary>
        public string Phone { get; set; }
        public string Name { get; set; }
        public string Tags { get; set; }
        public int Balance { get; set; }
        public Visibility EnabledBonusWriteOff { get; set; }
        public ObservableCollection<Product> FavoriteProductCollection { get; set; } = new ObservableCollection<Product>();
        public ObservableCollection<Product> RecommendationProductCollection { get; set; } = new ObservableCollection<Product>();
        public ObservableCollection<MarketingAction> PersonalActionCollection { get; set; } = new ObservableCollection<MarketingAction>();
        public ObservableCollection<PrivilegeItem> PrivilegeItemCollection { get; } = new ObservableCollection<PrivilegeItem>();
        public ObservableCollection<OrderHistory> OrdersHistoryView { get; } = new ObservableCollection<OrderHistory>();
        public ObservableCollection<PointsHistory> PointsHistoryView { get; } = new ObservableCollection<PointsHistory>();

        private string _promocode = string.Empty;
        public string Promocode
        {
            get => _promocode;
            set
            {
                SetProperty(ref _promocode, value);
                // Any new code, even the same text, drops activation, so the code must be
                // activated again or GoToPaymentEditor removes it from the order.
                IsPromocodeActivated = false;
            }
        }

        private int _points;
        public int Points
        {
            get => _points;
            set
            {
                // Clamped to 0..Balance: with Balance 120, 500 becomes 120 and -5 becomes 0. Any
                // change clears IsPointsActivated.
                SetProperty(ref _points, Math.Max(0, Math.Min(value, Balance)));
                IsPointsActivated = false;
            }
        }

        private bool _isPointsActivated;
        public bool IsPointsActivated { get => _isPointsActivated; set => SetProperty(ref _isPointsActivated, value); }

        private bool _isPromocodeActivated;
        public bool IsPromocodeActivated { get => _isPromocodeActivated; set => SetProperty(ref _isPromocodeActivated, value); }

        private Visibility _guestInfoVisibility = Visibility.Visible;
        public Visibility GuestInfoVisibility { get => _guestInfoVisibility; set => SetProperty(ref _guestInfoVisibility, value); }

        private Visibility _ordersHistoryVisibility = Visibility.Collapsed;
        public Visibility OrdersHistoryVisibility { get => _ordersHistoryVisibility; set => SetProperty(ref _ordersHistoryVisibility, value); }

        private Visibility _pointsHistoryVisibility = Visibility.Collapsed;
        public Visibility PointsHistoryVisibility { get => _pointsHistoryVisibility; set => SetProperty(ref _pointsHistoryVisibility, value); }

        private Visibility _privilegeVisibility = Visibility.Collapsed;
        public Visibility PrivilegeVisibility { get => _privilegeVisibility; set => SetProperty(ref _privilegeVisibility, value); }

        private int _ordersHistoryIndexView;
        public int OrdersHistoryIndexView { get => _ordersHistoryIndexView; set => SetProperty(ref _ordersHistoryIndexView, value); }

        private int _pointsHistoryIndexView;
        public int PointsHistoryIndexView { get => _pointsHistoryIndexView; set => SetProperty(ref _pointsHistoryIndexView, value); }

        public OrderGuestInfoModel() { }

        public OrderGuestInfoModel(Guid orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
        {
            OrderId = orderId;
            _viewManager = viewManager;
            OperationService = operationService;
            _onError = onError;
            // Read once; the setting is not checked again later.
            EnabledBonusWriteOff = PluginContext.Config.EnabledBonusWriteOff ? Visibility.Visible : Visibility.Collapsed;

            try
            {
                // A load failure is only logged; the model keeps whatever was filled before the
                // failure.
                LoadGuestInfo();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Не удалось загрузить данные гостя: {ErrorMessage}", ex.Message);
            }
        }

        private void LoadGuestInfo()
        {
            // Phone comes from the check-in data stored on the order and is null when the order
            // has none.
            Phone = OperationService.GetOrderById(OrderId).GetCheckinData()?.UserPhone;
            // A blank phone skips the request and takes the error path below.
            var user = string.IsNullOrWhiteSpace(Phone) ? null
                : PluginContext.UserClient.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, Phone), 1).Data;
            // A failed request and a non-Ok status both leave every list empty and only add a
            // message.
            if (user?.Status != ResponceStatus.Ok)
            {
                OperationService.AddErrorMessage("Не удалось получить информацию о госте " + Phone);
                return;
            }

            var userId = new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, Phone);
            // Blank parts are skipped: 'Ann', null, 'Lee' gives 'Ann Lee'.
            Name = string.Join(" ", new[] { user.FirstName, user.MiddleName, user.LastName }.Where(item => !string.IsNullOrWhiteSpace(item)));
            // Only confirmed points count; Balance also caps Points.
            Balance = user.Points?.Confirmed ?? 0;
            // Missing tag data gives an empty string.
            Tags = string.Join(", ", PluginContext.UserClient.GetUserTags(userId).Data?.Events?.Select(item => item.Name) ?? Enumerable.Empty<string>());

            var attributes = PluginContext.UserClient.GetUserAttributes(Phone).Data?.Result;
            FavoriteProductCollection = ParseProducts(attributes?.FavouriteDish);
            RecommendationProductCollection = ParseProducts(attributes?.RecommendedDish);

            PersonalActionCollection = new ObservableCollection<MarketingAction>(
                PluginContext.UserClient.GetMarketingActions(Phone).Data?.MarketingActions?
                    .Select(item => new MarketingAction { Description = item.Name }) ?? Enumerable.Empty<MarketingAction>());
            // Privileges are added to the existing collection rather than replacing it; a null
            // remaining count shows as 0.
            PluginContext.UserClient.GetUserActionsBalance(userId).Data?.MarketingActionInfo?.ToList()
                .ForEach(item => PrivilegeItemCollection.Add(new PrivilegeItem
                {
                    Description = item.Name,
                    CountPrefix = "Осталось:",
                    Count = (int)(item.RemainingCount ?? 0),
                }));

            // Newest first; both lists below keep this order.
            var history = user.History?.OrderByDescending(item => item.ActionDate).ToList() ?? new List<Awesome.Iiko.SailPlayClients.Models.HistoryRow>();
            // Only rows with an order number are kept. Id is the 1-based place after filtering,
            // and a price of 150.5 shows as 150.5, 200 as 200.
            _ordersHistory = history.Where(item => !string.IsNullOrEmpty(item.OrderNum))
                .Select((item, i) => new OrderHistory
                {
                    Id = i + 1,
                    Date = item.ActionDate.LocalDateTime.ToString("dd.MM.yyyy"),
                    Time = item.ActionDate.LocalDateTime.ToString("HH:mm"),
                    OrderNum = item.OrderNum,
                    OrderPrice = item.Price.ToString("0.##"),
                }).ToList();
            // Rows that changed points, numbered on their own, so one row can appear in both lists
            // with different ids.
            _pointsHistory = history.Where(item => item.PointsDelta != 0)
                .Select((item, i) => new PointsHistory
                {
                    Id = i + 1,
                    DateTime = item.ActionDate.LocalDateTime,
                    Name = item.Name,
                    Action = item.Action,
                    OrderNum = item.OrderNum,
                    DeltaPoints = item.PointsDelta,
                }).ToList();
            // Both views start on the first page.
            OrdersHistoryIndexView = ShowPage(OrdersHistoryView, _ordersHistory, 0);
            PointsHistoryIndexView = ShowPage(PointsHistoryView, _pointsHistory, 0);
        }

        /// <summary>
        /// Collects skus from every attribute value and keeps those that parse as a Guid. Ids for
        /// which Product.Parse returns null are dropped, and a null list gives an empty collection.
        /// </summary>
        private static ObservableCollection<Product> ParseProducts(List<UserAttributesResultValue> values)
        {
            return new ObservableCollection<Product>(
                (values ?? new List<UserAttributesResultValue>())
                    .SelectMany(item => item.Value?.GetSkus() ?? Enumerable.Empty<string>())
                    .Select(sku => Guid.TryParse(sku, out var id) ? Product.Parse(id) : null)
                    .Where(item => item != null));
        }

        private static int ShowPage<T>(ObservableCollection<T> view, List<T> rows, int index)
        {
            // Clamps to the last page: 12 rows give (12-1)/5 = 2, so index 3 becomes 2 and -1
            // becomes 0. With no rows, integer division gives (0-1)/5 = 0, so page 0 shows empty.
            index = Math.Max(0, Math.Min(index, (rows.Count - 1) / HistoryPageSize));
            view.Clear();
            // Page 2 of 12 rows shows rows 11 and 12.
            rows.Skip(index * HistoryPageSize).Take(HistoryPageSize).ToList().ForEach(view.Add);
            return index;
        }

        /// <summary>
        /// True only for an id among the favourite or recommended products whose entry has an empty
        /// Prefix.
        /// </summary>
        public bool CanAddProduct(string productId)
        {
            return FavoriteProductCollection.Concat(RecommendationProductCollection)
                .Any(item => item.Id == productId && string.IsNullOrEmpty(item.Prefix));
        }

        public void AddProduct(string productId)
        {
            // Guid.Parse throws FormatException for an id that is not a Guid.
            OperationService.GetOrderById(OrderId).AddSailPlayPreferenceProduct(Guid.Parse(productId), OperationService);
        }

        public void GuestInfoSelect() => SelectSection(0);
        public void OrdersHistorySelect() => SelectSection(1);
        public void PointsHistorySelect() => SelectSection(2);
        public void PrivilegeSelect() => SelectSection(3);

        /// <summary>
        /// Exactly one section is visible; a number outside 0..3 would hide all four.
        /// </summary>
        private void SelectSection(int section)
        {
            GuestInfoVisibility = section == 0 ? Visibility.Visible : Visibility.Collapsed;
            OrdersHistoryVisibility = section == 1 ? Visibility.Visible : Visibility.Collapsed;
            PointsHistoryVisibility = section == 2 ? Visibility.Visible : Visibility.Collapsed;
            PrivilegeVisibility = section == 3 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// ShowPage clamps the index, so Up on the first page or Down on the last just reloads that
        /// page.
        /// </summary>
        public void UpOrdersHistoryIndexView() => OrdersHistoryIndexView = ShowPage(OrdersHistoryView, _ordersHistory, OrdersHistoryIndexView - 1);
        public void DownOrdersHistoryIndexView() => OrdersHistoryIndexView = ShowPage(OrdersHistoryView, _ordersHistory, OrdersHistoryIndexView + 1);
        public void UpPointsHistoryIndexView() => PointsHistoryIndexView = ShowPage(PointsHistoryView, _pointsHistory, PointsHistoryIndexView - 1);
        public void DownPointsHistoryIndexView() => PointsHistoryIndexView = ShowPage(PointsHistoryView, _pointsHistory, PointsHistoryIndexView + 1);

        public void ShowPointsKeyboard()
        {
            // At most six characters; text that does not parse as an int becomes 0, and the Points
            // setter then clamps it.
            var text = _viewManager.ShowKeyboard(ViewModel.Window, "Введите количество баллов", Points.ToString(), 6);
            Points = int.TryParse(text, out var points) ? points : 0;
        }

        public void PointsActivate()
        {
            // Zero points never activate.
            if (Points <= 0)
            {
                return;
            }

            // When the check-in data asks for SMS verification, activation goes on only after a
            // true result from the SMS dialog; missing check-in data skips the check.
            if (OperationService.GetOrderById(OrderId).GetCheckinData()?.IsNeedSmsVerification == true
                && !((SmsKeyboardView)SmsKeyboardView.Generator(Phone, _viewManager, OperationService)).ShowDialog())
            {
                OperationService.AddErrorMessage("Списание баллов не подтверждено СМС кодом");
                return;
            }

            // Stays set until Points changes, and it decides whether GoToPaymentEditor writes off
            // points.
            IsPointsActivated = true;
        }

        public void ClearPoints()
        {
            Points = 0;
        }

        public void ShowPromocodeKeyboard()
        {
            // At most 50 characters; assigning through Promocode clears activation.
            Promocode = _viewManager.ShowKeyboard(ViewModel.Window, "Введите промокод", Promocode, 50);
        }

        public void PromocodeActivate()
        {
            // Searches with the guest's phone and keeps only a result whose number matches the
            // entered code, ignoring case; no match counts as not applicable.
            var promocode = PluginContext.PromocodeClient
                .SearchPromocode(Promocode, new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, Phone)).Data?.Promocodes?
                .FirstOrDefault(item => string.Equals(item.Number, Promocode, StringComparison.OrdinalIgnoreCase));
            if (promocode?.CanBeApplied != true)
            {
                OperationService.AddErrorMessage($"Промокод {Promocode} не может быть применён");
                return;
            }

            // The flag is set after the order data, so a store that throws leaves it false.
            OperationService.GetOrderById(OrderId).SetPromocodeData(Promocode, OperationService);
            IsPromocodeActivated = true;
        }

        public void RemovePromocode()
        {
            OperationService.GetOrderById(OrderId).ClearPromocodeData(OperationService);
            // Clearing through the property also clears IsPromocodeActivated.
            Promocode = string.Empty;
        }

        public void GoToPaymentEditor()
        {
            try
            {
                var order = OperationService.GetOrderById(OrderId);
                // This must run before ShowRetryCalcIfError, which calculates on the order passed
                // to it.
                if (!IsPromocodeActivated)
                {
                    order = order.ClearPromocodeData(OperationService);
                }
                order = _viewManager.ShowRetryCalcIfError(OperationService, order, ViewModel.Window)
                    .ProcessingAddingGiftsToOrder(OperationService);
                // With 300 points activated and a cap of 120, 120 points are written off; without
                // activation, or with no calculation data, the discount is 0.
                var maxPoints = order.GetMarketingActionCalcData()?.Cart?.TotalDiscountPointsMaxForUser ?? 0;
                order.AddSailPlayDiscount(IsPointsActivated ? Math.Min(Points, maxPoints) : decimal.Zero, OperationService);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                _onError?.Invoke(ex);
            }
            finally
            {
                // The session closes on success and failure alike, after onError has run.
                PluginContext.ViewSession.Close();
            }
        }

        public void GoToBack()
        {
            // Only the order id, services and callback pass to the new action selector.
            PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(OrderId, _viewManager, OperationService, _onError));
        }

        public void ClosePopUp()
        {
            try
            {
                // Reports cancellation to the caller; the finally block closes the session even if
                // the callback throws.
                _onError?.Invoke(new OperationCanceledException());
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }
    }
}
