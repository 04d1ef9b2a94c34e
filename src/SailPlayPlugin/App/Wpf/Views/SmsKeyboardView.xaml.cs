/*
 * Code-behind of the SMS code keyboard window. Generator wires an SmsKeyboardModel, built for the
 * phone and an optional onValueChange callback, into a window through MvvmFactory.
 */
using System;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Helpers;
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Models;
using SailPlayPlugin.App.Wpf.ViewModels;
using Window = System.Windows.Window;

namespace SailPlayPlugin.App.Wpf.Views
{
    public partial class SmsKeyboardView : Window
    {
        public SmsKeyboardView()
        {
            InitializeComponent();
            CultureHelper.SetLanguageDictionary(this);
        }

        public static Window Generator(string phone, IViewManager viewManager, IOperationService operationService, Action<bool> onValueChange = null)
        {
            var view = new SmsKeyboardView();
            // ViewModels.
            var model = new SmsKeyboardModel(phone, viewManager, operationService, onValueChange);
            var viewModel = new SmsKeyboardViewModel();
            return MvvmFactory.CreateWindow<Window>(model, viewModel, view);
        }

        /// <summary>
        /// Hides Window.ShowDialog with a plain bool result. The dialog runs synchronously through
        /// Dispatcher.Invoke, so the call blocks until the dialog closes. The result is then read
        /// from the view model's IsCorrectSmsCode.
        /// </summary>
        public bool ShowDialog()
        {
            Dispatcher.Invoke(() => base.ShowDialog());
            return (DataContext as SmsKeyboardViewModel).IsCorrectSmsCode;
        }
    }
}
