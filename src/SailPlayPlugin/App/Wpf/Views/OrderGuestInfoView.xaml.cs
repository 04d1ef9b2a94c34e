/*
 * Code-behind of the order guest info window. Generator builds the view, an OrderGuestInfoModel
 * bound to the order id and front-office services, and its view model, then lets MvvmFactory join
 * them into a window. After loading, the window activates itself once. The promo-code box pulls
 * focus back to itself one second after losing it.
 */
using SailPlayPlugin.App.Helpers;
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Models;
using SailPlayPlugin.App.Wpf.ViewModels;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace SailPlayPlugin.App.Wpf.Views
{
    public partial class OrderGuestInfoView : Window
    {
        public OrderGuestInfoView()
        {
            InitializeComponent();
            CultureHelper.SetLanguageDictionary(this);
            Loaded += Window_Loaded;
        }

        public static Window Generator(Guid orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
        {
            var view = new OrderGuestInfoView();
            // ViewModels.
            var model = new OrderGuestInfoModel(orderId, viewManager, operationService, onError);
            var viewModel = new OrderGuestInfoViewModel();
            return MvvmFactory.CreateWindow(model, viewModel, view);
        }

        /// <summary>
        /// Обработчик события загрузки окна.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Activation is queued on the dispatcher. The handler then unsubscribes, so later
            // Loaded events do not activate the window again.
            Dispatcher.BeginInvoke((ThreadStart)delegate
            {
                Activate();
                Loaded -= Window_Loaded;
            });
        }

        /// <summary>
        /// Задание фокусу задержки, 
        /// иначе фокус оставался только в первый раз, при последующем использовании окна - не работал
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PromocodeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The sleep runs on a pool thread so the UI stays responsive. Focus must go back
            // through the dispatcher, because WPF controls can only be touched on their UI thread.
            Task.Run(() =>
            {
                Thread.Sleep(TimeSpan.FromSeconds(1));

                Dispatcher.BeginInvoke((ThreadStart)delegate
                {
                    PromocodeTextBox.Focus();
                });
            });
        }
    }
}
