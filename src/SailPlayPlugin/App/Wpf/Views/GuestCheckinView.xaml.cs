/*
 * Guest check-in window. Generator builds it with MvvmFactory from this view, a GuestCheckinModel
 * bound to an existing order and a GuestCheckinViewModel.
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
    public partial class GuestCheckinView : Window
    {
        public GuestCheckinView()
        {
            InitializeComponent();
            CultureHelper.SetLanguageDictionary(this);
            Loaded += Window_Loaded;
        }

        /// <summary>
        /// orderId is a plain Guid, so this window always needs an order, unlike the registration
        /// and new-card windows.
        /// </summary>
        public static Window Generator(Guid orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
        {
            var view = new GuestCheckinView();
            var model = new GuestCheckinModel(orderId, viewManager, operationService, onError);
            var viewModel = new GuestCheckinViewModel();
            return MvvmFactory.CreateWindow<Window>(model, viewModel, view);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Activation is queued rather than done inside the handler, and the handler removes
            // itself so it takes effect once.
            Dispatcher.BeginInvoke((ThreadStart)delegate
            {
                Activate();
                Loaded -= Window_Loaded;
            });
        }
    }
}
