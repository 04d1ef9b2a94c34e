/*
 * Guest profile window. Generator passes the phone and an optional order, with the host's view
 * manager, operation service and error callback, to a GuestProfileModel. It then pairs that model
 * with a GuestProfileViewModel and this view and lets MvvmFactory build the window.
 */
using System;
using System.Threading;
using System.Windows;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Helpers;
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Models;
using SailPlayPlugin.App.Wpf.ViewModels;

namespace SailPlayPlugin.App.Wpf.Views
{
    public partial class GuestProfileView : Window
    {
        public GuestProfileView()
        {
            InitializeComponent();
            CultureHelper.SetLanguageDictionary(this);
            Loaded += Window_Loaded;
        }

        /// <summary>
        /// orderId may be null, so the profile can be opened without an order; the model receives
        /// the null as it is.
        /// </summary>
        public static Window Generator(string phone, Guid? orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
        {
            var view = new GuestProfileView();
            var model = new GuestProfileModel(phone, orderId, viewManager, operationService, onError);
            var viewModel = new GuestProfileViewModel();
            return MvvmFactory.CreateWindow<Window>(model, viewModel, view);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke((ThreadStart)delegate
            {
                Activate();
                Loaded -= Window_Loaded;
            });
        }
    }
}
