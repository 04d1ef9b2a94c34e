/*
 * Checks the plug-in's extension methods and models one at a time against the Terminal host. They
 * cover cart building, order attributes, and storing SailPlay's calc, check-in and promo code on
 * an order. They also cover the discount and points payments and clearing them, gift items, config
 * loading, the SMS countdown, and the Serilog sink. Most tests start from Front.Context so
 * PluginContext holds the config. The cart and sink tests build the Terminal alone.
 */
using Awesome.Iiko.SailPlayClients.Enums;
using Awesome.Iiko.SailPlayClients.Models;
using Awesome.Iiko.SailPlayClients.ResponceContent;
using Plugin.Extensions;
using Resto.Front.Api.Host;
using SailPlayPlugin.App.Extensions;
using SailPlayPlugin.App.Models;
using SailPlayPlugin.App.Wpf.Models;
using Serilog;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace SailPlayPlugin.Tests
{
    // The rules and branches the jobs rest on.
    public class RulesTests
    {
        /// <summary>
        /// The calc models take ReadOnlyCollection lists, so test data is wrapped here.
        /// </summary>
        private static ReadOnlyCollection<T> List<T>(params T[] items) => new ReadOnlyCollection<T>(items);

        [Fact]
        public void CartNumbersPositionsFromOneAndModifiersCarryTheirParentsNumber()
        {
            // No plug-in context is needed, because building the cart reads only the order items.
            var t = new Terminal().Seed();
            var order = t.CreateOrder(("Coffee", 150, 1), ("Croissant", 120, 2));
            t.AddModifier(order.Id, order.Items[0].Id, "Syrup", 30);

            // Keys are position numbers starting at 1, and a modifier is numbered right after its
            // parent: Coffee 1, Syrup 2 (parent 1), Croissant 3.
            var cart = order.Items.GetCart();

            Assert.Equal(new[] { 1, 2, 3 }, cart.Keys);
            // Sku is the product id as a string. A top-level item has null for both parent and
            // IsModifer, not 0 or false.
            Assert.Equal((Terminal.CoffeeId.ToString(), 150m, 1m, (int?)null, (bool?)null), (cart[1].Sku, cart[1].Price, cart[1].Quantity, cart[1].ParentPositionNum, cart[1].IsModifer));
            Assert.Equal((30m, (int?)1, (bool?)true), (cart[2].Price, cart[2].ParentPositionNum, cart[2].IsModifer));
            // Price is the line total: 120 × 2 = 240.
            Assert.Equal((Terminal.CroissantId.ToString(), 240m, 2m), (cart[3].Sku, cart[3].Price, cart[3].Quantity));
        }

        [Fact]
        public void OrderAttributesNameThePaymentKindAndWhetherSailPlayDiscounted()
        {
            var t = Front.Context();
            var card = t.CreateOrder(("Coffee", 150, 1));
            t.AddPayment(card.Id, "Card", 150);
            var combined = t.CreateOrder(("Coffee", 150, 1));
            t.AddPayment(combined.Id, "Card", 100);
            t.AddPayment(combined.Id, "Cash", 50);
            var discounted = t.CreateOrder(("Coffee", 150, 1));
            t.AddPayment(discounted.Id, "SailPlay Discount", 150);

            // NotDiscount is the string "true", not a bool.
            Assert.Equal(("Card", "true"), (card.GetOrderAttributes().PaymentType, card.GetOrderAttributes().NotDiscount));
            Assert.Equal("Combined", combined.GetOrderAttributes().PaymentType);
            // An order paid wholly by SailPlay Discount is reported as "None", with no NotDiscount
            // value.
            Assert.Equal(("None", (string)null), (discounted.GetOrderAttributes().PaymentType, discounted.GetOrderAttributes().NotDiscount));
        }

        [Fact]
        public void MarketingActionCalcKeepsSailPlaysCalcOfTheGuestPromocodeAndCartOnTheOrder()
        {
            var t = Front.Context();
            var order = t.CreateOrder(("Coffee", 150, 4));
            order.SetCheckinData(new CheckinData { UserPhone = Front.Guest }).SetPromocodeData("COFFEE10");

            // MarketingActionCalc stores SailPlay's answer on the order, and
            // GetMarketingActionCalcData reads it back.
            var calc = order.MarketingActionCalc().GetMarketingActionCalcData();

            // 4 × 150 = 600, and COFFEE10 takes 10% off, giving 540.
            Assert.Equal((ResponceStatus.Ok, 540m), (calc.Status, calc.Cart.Positions.Single().NewPrice));
            Assert.Contains(Terminal.CheesecakeId.ToString(), calc.Recommendations);
            // Recommendations hold SKUs as strings, while gift Skus are Guids.
            Assert.Contains(Terminal.WaterId, calc.GetGiftProducts().SelectMany(gift => gift.Skus));
        }

        [Fact]
        public void SailPlayDiscountIsTheOldCartPriceLessTheNewAndPointsGoInAsTheBonusPayment()
        {
            var t = Front.Context();
            var order = t.CreateOrder(("Coffee", 150, 2), ("Croissant", 120, 1));
            order.SetMarketingActionCalcData(new CalcResponceContent
            {
                Status = ResponceStatus.Ok,
                Cart = new CartData { Positions = List(new PurchaseCartPosition { Price = 300, NewPrice = 270 }, new PurchaseCartPosition { Price = 120, NewPrice = 100 }) },
            });

            // Discount = (300 + 120) − (270 + 100) = 50. The 15 points come first, as the SailPlay
            // Points payment, and both payments are external.
            order.AddSailPlayDiscount(15);

            Assert.Equal(new[] { ("SailPlay Points", 15m, true), ("SailPlay Discount", 50m, true) }, order.Payments.Select(p => (p.Type.Name, p.Sum, p.IsExternal)));
        }

        [Fact]
        public void ClearingSailPlayPrefersTakesOnlyItsExternalPaymentsAndTheGiftItems()
        {
            var t = Front.Context();
            var order = t.CreateOrder(("Cheesecake", 250, 2), ("Water", 80, 1));
            order.MarketingActionCalc().ProcessingAddingGiftsToOrder().AddSailPlayDiscount(10);
            t.AddPayment(order.Id, "SailPlay Points", 5);
            t.AddPayment(order.Id, "Cash", 100);
            // Three items: the two ordered and the gift Water added by the calc.
            Assert.Equal((3, 3), (order.Items.Count, order.Payments.Count));

            // The edit session applies the removals only at SubmitChanges.
            t.Operations.CreateEditSession().ClearSailPlayPrefers(order).SubmitChanges();

            // The Water bought at 80 stays; only the gift copy goes.
            Assert.Equal(new[] { 250m, 80m }, order.Items.Select(i => i.Price));
            // The points payment added by hand is kept, because only external SailPlay payments
            // are taken, not payments that merely share the name.
            Assert.Equal(new[] { ("SailPlay Points", 5m), ("Cash", 100m) }, order.Payments.Select(p => (p.Type.Name, p.Sum)));
        }

        [Fact]
        public void CheckinAndPromocodeGoOnTheOrderAsExternalDataTheGuestAndTheCoupon()
        {
            var t = Front.Context();
            var order = t.CreateOrder(("Coffee", 150, 1));

            order.SetCheckinData(new CheckinData { UserPhone = "79990000002", FirstName = "Boris" });
            // Setting the same check-in twice leaves one client in t.Clients, not a duplicate.
            order.SetCheckinData(new CheckinData { UserPhone = "79990000002", FirstName = "Boris" });
            Assert.Equal(("79990000002", "Boris", 1), (order.GetCheckinData().UserPhone, order.Client.Name, t.Clients.Count));

            order.ClearCheckinData();
            // Clearing removes the stored data and the order's client together.
            Assert.Equal((null, null), (order.GetCheckinData(), order.Client));

            order.SetPromocodeData("COFFEE10");
            // The promo code is stored and also set as the order's IikoCard5Coupon.
            Assert.Equal(("COFFEE10", "COFFEE10"), (order.GetPromocodeData(), order.IikoCard5Coupon));
        }

        [Fact]
        public void GiftsOfTheCalcAreAddedAtTheirPriceAndMarkedAndUnknownSkusSkipped()
        {
            var t = Front.Context();
            var order = t.CreateOrder(("Cheesecake", 250, 2));
            // The second SKU is a new Guid the terminal has no product for, so it must be skipped.
            var gift = new Reward { GiftPrice = 1, Skus = List(Terminal.WaterId, Guid.NewGuid()) };
            order.SetMarketingActionCalcData(new CalcResponceContent { PossibleMarketingActions = List(new Awesome.Iiko.SailPlayClients.Models.MarketingAction { Rewards = List(gift) }) });

            order.ProcessingAddingGiftsToOrder();

            var added = order.Items.Last();
            // Two items: the cheesecake and one Water at amount 1 priced at GiftPrice.
            Assert.Equal((2, Terminal.WaterId, 1m, 1m), (order.Items.Count, added.Product.Id, added.Amount, added.Price));
            Assert.True(order.PositionIsGift(added.Id));
        }

        [Fact]
        public void WithoutAConfigFileThePluginContextIsNotInitialized()
        {
            // Initialize reads the config relative to the current directory, so a fresh empty
            // folder means there is no file.
            var (current, empty) = (Environment.CurrentDirectory, Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())));
            Environment.CurrentDirectory = empty.FullName;
            try
            {
                Assert.Throws<FileNotFoundException>(() => PluginContext.Initialize());
            }
            finally
            {
                // Restored in finally so later tests find the config; the folder is still empty,
                // so Delete succeeds.
                Environment.CurrentDirectory = current;
                empty.Delete();
            }
        }

        [Fact]
        public void SmsCountdownEndsAtAResetAndANewerSmsCountsDownAlone()
        {
            var t = Front.Context();
            // Only the operations are passed; the other arguments are not needed for the phone and
            // SMS steps.
            var registration = new GuestRegistrationModel(null, null, t.Operations, null);
            // The same countdown rule is checked on both models that send SMS codes.
            CountsDownAlone(phone => registration.Phone = phone, registration.SendSmsCode, () => (registration.NumberSecondsBeforeSending, registration.CanSendSms));
            var newCard = new NewCardModel(null, null, t.Operations, null);
            CountsDownAlone(phone => newCard.Phone = phone, newCard.SendSmsCode, () => (newCard.NumberSecondsBeforeSending, newCard.CanSendSms));
        }

        private static void CountsDownAlone(Action<string> setPhone, Action sendSmsCode, Func<(int Seconds, bool CanSendSms)> countdown)
        {
            setPhone(Front.Guest);
            sendSmsCode();
            // Lets the first countdown start ticking before the phone changes.
            Thread.Sleep(1500);

            // A new phone resets the countdown, and the SMS is sent again while the first countdown sleeps.
            setPhone(Front.Guest);
            sendSmsCode();
            Thread.Sleep(1500);
            // A countdown restarted at 30 has ticked once after 1.5 s. Reading 29 shows only the
            // second countdown is running, since the first would have ticked further.
            Assert.Equal(29, countdown().Seconds);

            setPhone(Front.Guest);
            // A reset phone ends the countdown; the wait gives it time to see the reset.
            Thread.Sleep(1000);
            Assert.Equal((0, true), countdown());
        }

        [Fact]
        public void IikoSinkWritesErrorsAsErrorsInformationAsInfoAndTheRestAsWarnings()
        {
            // The sink writes to the log of the Terminal created here, read back through t.Log.
            var t = new Terminal();
            var log = new LoggerConfiguration().MinimumLevel.Debug().WriteTo.IikoSink().CreateLogger();

            // An exception is appended as "(Type: message)" after the rendered text.
            log.Error(new InvalidOperationException("bad"), "failed {Step}", 1);
            log.Error("plain");
            log.Information("info");
            log.Warning("warn");
            log.Debug("debug");

            // Debug is neither error nor information, so it is written as WARN.
            Assert.Equal(new[] { "ERROR: failed 1 (InvalidOperationException: bad)", "ERROR: plain", "INFO: info", "WARN: warn", "WARN: debug" }, t.Log.Lines);
        }
    }
}
