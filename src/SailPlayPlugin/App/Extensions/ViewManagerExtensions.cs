/*
 * Repeats the SailPlay marketing calculation for an order until its stored result has status Ok or
 * the operator declines another try. A thrown exception and a missing or non-Ok result both log a
 * warning and show an OK/Cancel popup while the plug-in window is minimized.
 */
using Awesome.Iiko.SailPlayClients.Enums;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Windows;

namespace SailPlayPlugin.App.Extensions
{
    public static class ViewManagerExtensions
    {
        /// <summary>
        /// Runs MarketingActionCalc for the order; while it fails, asks the operator whether to try again.
        /// </summary>
        public static IOrder ShowRetryCalcIfError(this IViewManager viewManager, IOperationService operationService, IOrder order, Window window)
        {
            while (true)
            {
                string error;
                try
                {
                    // order is replaced by the result of the calculation, so a declined retry
                    // returns the latest order; if the chain throws, the previous order is kept.
                    order = order.SetMarketingActionCalcData(null, operationService).MarketingActionCalc(operationService);
                    if (order.GetMarketingActionCalcData()?.Status == ResponceStatus.Ok)
                    {
                        return order;
                    }
                    error = "SailPlay не вернул расчёт";
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }

                Log.Warning("Расчёт акций SailPlay для заказа {OrderNum} не удался: {ErrorMessage}", order.Number, error);
                // Window state is set through the window's Dispatcher, so the change works from
                // whichever thread calls this method.
                window.Dispatcher.Invoke(() => window.WindowState = WindowState.Minimized);
                var retry = viewManager.ShowOkCancelPopup("SailPlay", $"Не удалось рассчитать акции SailPlay: {error}. Повторить?");
                window.Dispatcher.Invoke(() => window.WindowState = WindowState.Maximized);

                if (!retry)
                {
                    return order;
                }
            }
        }
    }
}
