/*
 * Code-behind of the order promo-code window. Generator creates the view, an OrderPromocodeModel
 * for the given order with the front-office services and error callback, and the view model.
 * MvvmFactory then combines them into the returned window.
 */
using System;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Helpers;
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Models;
using SailPlayPlugin.App.Wpf.ViewModels;

namespace SailPlayPlugin.App.Wpf.Views
{
    public partial class OrderPromocodeView : Window
    {
        public OrderPromocodeView()
        {
            InitializeComponent();
            CultureHelper.SetLanguageDictionary(this);
            Loaded += Window_Loaded;
        }

        public static Window Generator(Guid orderGuid, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
        {
            var view = new OrderPromocodeView();
            // ViewModels.
            var model = new OrderPromocodeModel(orderGuid, viewManager, operationService, onError);
            var viewModel = new OrderPromocodeViewModel();
            return MvvmFactory.CreateWindow<Window>(model, viewModel, view);
        }

        /// <summary>
        /// Обработчик события загрузки окна.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Unlike the guest info window, this handler stays subscribed, so activation is queued
            // again on every Loaded event.
            Dispatcher.BeginInvoke((ThreadStart)delegate
            {
                Activate();
            });
        }

        private void PromocodeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            Task.Run(() =>
            {
                Thread.Sleep(TimeSpan.FromSeconds(1));

                Dispatcher.BeginInvoke((ThreadStart)delegate
                {
                });
            });
        }
    }
}
