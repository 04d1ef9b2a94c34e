/*
 * Runs the plug-in's jobs end to end. Each test lays out the config with Front.Terminal, starts
 * the plug-in by constructing EntryPoint, and works the front through the Terminal. It then checks
 * the host log, the operator notifications, and what the SailPlay server holds, read back through
 * Front's clients. Disposing the EntryPoint must stop the handlers, so front work done after the
 * using block must not reach SailPlay.
 */
using Awesome.Iiko.SailPlayClients.Enums;
using Plugin;
using Resto.Front.Api.Data.Orders;
using SailPlayPlugin.App.Extensions;
using SailPlayPlugin.App.Models;
using System.Linq;
using Xunit;

namespace SailPlayPlugin.Tests
{
    // The plug-in's jobs from its start (EntryPoint), with the host's driver and the SailPlay stand-in.
    public class JobsTests
    {
        [Fact]
        public void StartReadsTheConfigAndLogsTheUpdateCheckAndDisposeStopsTheHandlers()
        {
            // Terminal() must run before EntryPoint, because start reads the config file it
            // writes, as the next assertion shows.
            var t = Front.Terminal();
            using (new EntryPoint())
            {
                Assert.Equal(Front.Url, PluginContext.Config.SailPlayServer);
                Assert.Contains(t.Log.Lines, line => line.StartsWith("INFO: Версия плагина") && line.Contains("\"2.0.1.0\""));
                // The plug-in version reaches the operator as well as the log.
                Assert.Contains(t.OperatorNotifications, note => note.Contains("2.0.1.0"));
            }

            // The stop message is the last log line, so nothing was logged after dispose.
            Assert.Equal("INFO: Plugin stopped.", t.Log.Lines.Last());
            var order = t.CreateOrder(("Coffee", 150, 1));
            t.CloseOrder(order.Id);
            // Purchases are keyed "Number / Id". Deleting this one fails because the handlers were
            // stopped before the order was closed, so no purchase was made.
            Assert.Equal(ResponceStatus.Error, Front.Purchases.DeletePurchase($"{order.Number} / {order.Id}").Data.Status);
        }

        [Fact]
        public void CafeSessionOpeningLogsTheCredentialsAndTheSailPlayPaymentTypes()
        {
            var t = Front.Terminal();
            using (new EntryPoint())
            {
                // Opening the session triggers the steps checked below: the credentials by pin
                // code, the bonus and discount payment types, and a logged list of payment types
                // that includes SailPlay Discount.
                t.OpenCafeSession();
            }

            Assert.Contains("INFO: Удалось получить учетку плагина по пинкоду", t.Log.Lines);
            Assert.Contains("INFO: Удалось получить бонусный тип оплаты SailPlay", t.Log.Lines);
            Assert.Contains("INFO: Удалось получить скидочный тип оплаты SailPlay", t.Log.Lines);
            Assert.Contains(t.Log.Lines, line => line.StartsWith("INFO: Тыпы оплат:") && line.Contains("SailPlay Discount"));
        }

        [Fact]
        public void ClosedOrderBecomesThePurchaseOfTheCheckedInGuestButDeliveryIsLeftAlone()
        {
            var t = Front.Terminal();
            using (new EntryPoint())
            {
                var order = t.CreateOrder(("Coffee", 150, 2), ("Croissant", 120, 1));
                // Check-in and promo code must be on the order before it closes, because closing
                // is what sends the purchase for that guest.
                order.SetCheckinData(new CheckinData { UserPhone = Front.Guest }).SetPromocodeData("COFFEE10");
                t.AddPayment(order.Id, "SailPlay Points", 20);
                t.CloseOrder(order.Id);
                var delivery = t.CreateDeliveryOrder(("Coffee", 150, 1));
                t.CloseOrder(delivery.Id);

                // COFFEE10 takes 10% off the coffee: 270 + 120, less the 20 points written off.
                var purchase = Front.Users.GetUserInfo(Front.Phone(Front.Guest)).Data.History.Single(row => row.OrderNum == $"{order.Number} / {order.Id}");
                // The 20 points paid as SailPlay Points show up as the purchase's debited points.
                Assert.Equal((370m, 20), (purchase.Price, purchase.DebitedPointsDelta));
                // The purchases/new request is logged together with its close_date_time.
                Assert.Contains(t.Log.Lines, line => line.Contains("purchases/new") && line.Contains("close_date_time"));
                // The delivery order closed inside the using block, yet no purchase exists for it.
                Assert.Equal(ResponceStatus.Error, Front.Purchases.DeletePurchase($"{delivery.Number} / {delivery.Id}").Data.Status);
            }
        }

        [Fact]
        public void StornedOrderIsDeletedInSailPlay()
        {
            var t = Front.Terminal();
            // A new guest starts with no points, so the points asserted below come only from this
            // order.
            var guest = Front.NewGuest();
            using (new EntryPoint())
            {
                var order = t.CreateOrder(("Cheesecake", 250, 1));
                order.SetCheckinData(new CheckinData { UserPhone = guest });
                t.CloseOrder(order.Id);
                // 25 confirmed points for the single 250 cheesecake.
                Assert.Equal(25, Front.Users.GetUserInfo(Front.Phone(guest)).Data.Points.Confirmed);

                t.StornOrder(order.Id);
                // history: 0 makes this a different request from the one above, so the 30 s cached
                // answer is not returned.
                Assert.Equal(0, Front.Users.GetUserInfo(Front.Phone(guest), history: 0).Data.Points.Confirmed);
            }
        }

        [Fact]
        public void PaymentScreenClearsSailPlayPaymentsAndGiftsButPassesZeroSumAndDeliveryOrders()
        {
            var t = Front.Terminal();
            using (new EntryPoint())
            {
                var order = t.CreateOrder(("Cheesecake", 250, 2));
                var delivery = t.CreateDeliveryOrder(("Cheesecake", 250, 2));
                // A sum of zero is what makes this order pass through unchanged.
                var zero = t.CreateOrder(("Water", 0, 1));
                // What the action selector's models leave on an order: SailPlay's calc, its gift (Water at 0), 10 points.
                foreach (var each in new IOrder[] { order, delivery, zero })
                {
                    each.MarketingActionCalc().ProcessingAddingGiftsToOrder().AddSailPlayDiscount(10);
                }
                // A Card payment is not SailPlay's, so it must survive the clearing.
                t.AddPayment(order.Id, "Card", 100);

                // Every navigation is allowed; the clearing happens without blocking the payment
                // screen.
                Assert.All(new[] { order, delivery, zero }, each => Assert.True(t.NavigateToPaymentScreen(each.Id)));
                // The plain order loses the gift item and every SailPlay payment, keeping only the
                // cheesecake line and the card payment.
                Assert.Single(order.Items);
                Assert.Equal(new[] { "Card" }, order.Payments.Select(p => p.Type.Name));
                // The delivery order keeps both lines and its payment, and the zero-sum order
                // keeps its payment.
                Assert.Equal((2, 1, 1), (delivery.Items.Count, delivery.Payments.Count, zero.Payments.Count));
                // Only the order that went on to the action selector: it can't open here, the plug-in logs that.
                Assert.Single(t.Log.Lines, line => line.StartsWith("ERROR: Во время выполнения сценария") && line.Contains("PresentationFramework"));
            }
        }
    }
}
