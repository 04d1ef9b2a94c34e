/*
 * Runs the SailPlay client classes against a live SailPlay server, at SAILPLAY_URL or else a local
 * address, and checks the answers. The static SailPlay helper supplies the config, fresh random
 * phones, user creation and carts keyed by position. Most tests work only on users and order
 * numbers they create themselves, so their results do not depend on earlier runs. ReadsUserDetails
 * and FindsPromocodes instead read a user, tags, actions and promocodes that the server must
 * already hold for the Seeded phone.
 */
using Awesome.Iiko.SailPlayClients.Clients;
using Awesome.Iiko.SailPlayClients.Enums;
using Awesome.Iiko.SailPlayClients.Models;
using Awesome.Iiko.SailPlayClients.Params;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Awesome.Iiko.SailPlayClients.Tests
{
    // The clients' jobs, against the running SailPlay stand-in (stubs/SailPlayServer).
    public static class SailPlay
    {
        /// <summary>
        /// A user the server must already have: the tests expect it to carry the VIP tag, the
        /// water-gift action, favourite and recommended dishes, and the FRIEND20 promocode.
        /// </summary>
        public const string Seeded = "79990000001";
        public const string Coffee = "11111111-0000-0000-0000-000000000001";
        public const string Croissant = "11111111-0000-0000-0000-000000000002";
        public const string Cheesecake = "11111111-0000-0000-0000-000000000003";
        /// <summary>
        /// Water is a Guid rather than a string because reward.Skus is searched with it in
        /// Contains, while the other SKUs are compared as strings.
        /// </summary>
        public static readonly Guid Water = Guid.Parse("11111111-0000-0000-0000-000000000004");
        /// <summary>
        /// System.Random is not thread-safe, and xUnit runs test classes in parallel by default, so
        /// NewPhone takes a lock on this instance before each call.
        /// </summary>
        private static readonly Random Random = new Random();

        /// <summary>
        /// Changing only the key lets LogsInAndAuthenticatesGetCalls request a login that must
        /// fail, with "1" in place of the default.
        /// </summary>
        public static SailPlayConfig Config(string key = "52734") => new SailPlayConfig
        {
            Server = Environment.GetEnvironmentVariable("SAILPLAY_URL") ?? "http://127.0.0.1:5080/",
            StoreDepartmentId = "1001",
            StoreDepartmentKey = key,
            PinCode = "7777",
        };

        public static string NewPhone()
        {
            // "78" plus nine zero-padded digits gives an 11-digit phone; for example, 42 becomes
            // "78000000042". Because of that prefix a new phone never equals the seeded
            // "79990000001".
            lock (Random) return "78" + Random.Next(0, 1000000000).ToString("D9");
        }

        public static KeyValuePair<UserIdParam, object> Phone(string phone) => new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, phone);

        /// <summary>
        /// Returns the phone rather than the user, since the tests identify users by phone.
        /// </summary>
        public static string CreateUser(UserClient users, string firstName = null)
        {
            var phone = NewPhone();
            var user = users.CreateUser(new Dictionary<UserIdParam, object> { [UserIdParam.UserPhone] = phone },
                new Dictionary<CreateUserParam, object> { [CreateUserParam.FirstName] = firstName }).Data;
            Assert.Equal(ResponceStatus.Ok, user.Status);
            return phone;
        }

        /// <summary>
        /// Keys are 1-based positions given as strings, so a cart of two items gets the keys "1"
        /// and "2".
        /// </summary>
        public static Dictionary<string, Product> Cart(params (string Sku, decimal Price, decimal Quantity)[] items) =>
            items.Select((item, i) => new { Key = (i + 1).ToString(), Product = new Product { Sku = item.Sku, Price = item.Price, Quantity = item.Quantity } })
                 .ToDictionary(item => item.Key, item => item.Product);
    }

    public class ClientsTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test gets its own pair
        /// of clients.
        /// </summary>
        private readonly UserClient _users = new UserClient(SailPlay.Config());
        private readonly PurchaseClient _purchases = new PurchaseClient(SailPlay.Config());

        [Fact]
        public void LogsInAndAuthenticatesGetCalls()
        {
            var login = new LoginClient(SailPlay.Config()).Login().Data;
            Assert.Equal(ResponceStatus.Ok, login.Status);
            Assert.False(string.IsNullOrEmpty(login.Token));
            // the stand-in answers a GET only when the token and store_department_id came with it
            Assert.Equal(ResponceStatus.Ok, new PromocodeClient(SailPlay.Config()).GetPromocodeInfo("WELCOME15").Data.Status);

            // A wrong store key must come back as an Error status with no token, not as an
            // exception.
            var wrong = new LoginClient(SailPlay.Config(key: "1")).Login().Data;
            Assert.Equal(ResponceStatus.Error, wrong.Status);
            Assert.Null(wrong.Token);
        }

        [Fact]
        public void CreatesReadsUpdatesAndMergesUsers()
        {
            var phone = SailPlay.NewPhone();
            var userIds = new Dictionary<UserIdParam, object> { [UserIdParam.UserPhone] = phone };
            var created = _users.CreateUser(userIds, new Dictionary<CreateUserParam, object>
            {
                [CreateUserParam.FirstName] = "Ivan",
                [CreateUserParam.Sex] = Gender.Male,
                [CreateUserParam.BirthDate] = new DateTime(1991, 2, 3),
            }).Data;
            Assert.Equal(phone, created.Phone);
            // A second create with the same phone must fail.
            Assert.Equal(ResponceStatus.Error, _users.CreateUser(userIds).Data.Status);

            var info = _users.GetUserInfo(SailPlay.Phone(phone)).Data;
            // Comparing one tuple checks all three fields in a single assertion.
            Assert.Equal(("Ivan", Gender.Male, new DateTime(1991, 2, 3)), (info.FirstName, info.Sex, info.BirthDate.Value));

            var newPhone = SailPlay.NewPhone();
            var updated = _users.UpdateUser(SailPlay.Phone(phone), new Dictionary<UpdateUserParam, object>
            {
                [UpdateUserParam.NewPhone] = newPhone,
                [UpdateUserParam.LastName] = "Petrov",
            }).Data;
            Assert.Equal((newPhone, "Petrov", "Ivan"), (updated.Phone, updated.LastName, updated.FirstName));

            // a card-only guest with a purchase is merged into the phone's account
            var card = "card-" + Guid.NewGuid().ToString("N");
            // This guest has no phone and is known only by an origin user id, which later serves
            // as the "from" side of the merge.
            var cardId = new KeyValuePair<UserIdParam, object>(UserIdParam.OriginUserId, card);
            Assert.Equal(ResponceStatus.Ok, _users.CreateUser(new Dictionary<UserIdParam, object> { [UserIdParam.OriginUserId] = card }).Data.Status);
            var earned = _purchases.CreatePurchase(new Dictionary<CreatePurchaseParam, object>
            {
                [CreatePurchaseParam.OrderNum] = Guid.NewGuid().ToString("N"),
                [CreatePurchaseParam.Cart] = SailPlay.Cart((SailPlay.Croissant, 600m, 5m)),
            }, cardId).Data.Purchase.PointsDelta;
            Assert.True(earned > 0);

            var merged = _users.MergeUsers(new KeyValuePair<FromUserParam, object>(FromUserParam.FromOid, card),
                new KeyValuePair<ToUserParam, object>(ToUserParam.ToPhone, newPhone)).Data;
            // The merged account keeps the card's origin id and the new phone, and it has as many
            // confirmed points as the card's purchase earned, along with that purchase as its only
            // history entry.
            Assert.Equal((card, newPhone, (int)earned, 1), (merged.OriginUserId, merged.Phone, merged.Points.Confirmed, merged.History.Count));

            // A random phone that no one registered must give an Error status.
            Assert.Equal(ResponceStatus.Error, _users.GetUserInfo(SailPlay.Phone(SailPlay.NewPhone())).Data.Status);
        }

        [Fact]
        public void ReadsUserDetails()
        {
            var phone = SailPlay.Phone(SailPlay.Seeded);
            Assert.Contains(_users.GetUserTags(phone).Data.Events, tag => tag.Name == "VIP");
            Assert.Contains(_users.GetUserActionsBalance(phone).Data.MarketingActionInfo, action => action.Alias == "water-gift" && action.RemainingCount > 0);

            var attributes = _users.GetUserAttributes(SailPlay.Seeded).Data.Result;
            Assert.Equal(new[] { SailPlay.Coffee }, attributes.FavouriteDish.SelectMany(item => item.Value.GetSkus()));
            // Assert.Equal compares sequences in order, so Cheesecake has to come before
            // Croissant.
            Assert.Equal(new[] { SailPlay.Cheesecake, SailPlay.Croissant }, attributes.RecommendedDish.SelectMany(item => item.Value.GetSkus()));

            var actions = _users.GetMarketingActions(SailPlay.Seeded).Data.MarketingActions;
            Assert.Contains(actions, action => action.Rewards.Any(reward => reward.Skus.Contains(SailPlay.Water)));
        }

        [Fact]
        public void CalculatesCreatesAndDeletesPurchases()
        {
            var phone = SailPlay.CreateUser(_users);
            var cart = SailPlay.Cart((SailPlay.Coffee, 300m, 2m), (SailPlay.Cheesecake, 250m, 1m));
            var promocodes = new[] { "COFFEE10" };

            var calc = _purchases.Calc(new Dictionary<CalcParam, object> { [CalcParam.Cart] = cart, [CalcParam.Promocodes] = promocodes }, SailPlay.Phone(phone)).Data;
            Assert.Equal(ResponceStatus.Ok, calc.Status);
            // With COFFEE10, the coffee line drops from 300 to 270 (10 percent off), and the
            // cheesecake line stays at 250.
            Assert.Equal(new[] { 270m, 250m }, calc.Cart.Positions.Select(position => position.NewPrice));
            // 520 is 270 + 250, the sum of the new prices; the quantity 2 on the coffee line is
            // not multiplied in a second time.
            Assert.Equal(520m, calc.Cart.TotalPrice);
            Assert.Contains(calc.PossibleMarketingActions, action => action.Rewards.Any(reward => reward.Skus.Contains(SailPlay.Water)));

            // Every purchase uses the same cart and promocode, and only the order number and the
            // points written off change.
            RestSharp.RestResponse<ResponceContent.PurchaseResponceContent> Buy(string orderNum, int writeoff) =>
                _purchases.CreatePurchase(new Dictionary<CreatePurchaseParam, object>
                {
                    [CreatePurchaseParam.OrderNum] = orderNum,
                    [CreatePurchaseParam.Cart] = cart,
                    [CreatePurchaseParam.Promocodes] = promocodes,
                    [CreatePurchaseParam.DiscountPointsWriteoff] = writeoff,
                }, SailPlay.Phone(phone));

            var first = Guid.NewGuid().ToString("N");
            var earned = Buy(first, 0).Data.Purchase.PointsDelta;
            // The points that Calc predicts must match what the real purchase awards.
            Assert.Equal(calc.Cart.TotalPoints, earned);

            var second = Guid.NewGuid().ToString("N");
            // Writing off one point more than the balance must be refused. Reusing the same order
            // number on the next line then has to succeed, which shows that the refused attempt
            // left no purchase behind.
            Assert.Equal(ResponceStatus.Error, Buy(second, (int)earned + 1).Data.Status); // more points than the guest has
            Assert.Equal(ResponceStatus.Ok, Buy(second, (int)earned).Data.Status);
            Assert.Equal(second, _purchases.DeletePurchase(second).Data.OrderNum);

            var info = _users.GetUserInfo(SailPlay.Phone(phone)).Data;
            // The second purchase wrote off all earned points, and deleting it must undo both that
            // write-off and whatever it earned, so the balance returns to earned.
            Assert.Equal((int)earned, info.Points.Confirmed);
            Assert.Equal(first, info.History.Single().OrderNum);
        }

        [Fact]
        public void SendsSmsCode()
        {
            var sms = new SenderClient(SailPlay.Config()).SendSmsCode(SailPlay.NewPhone()).Data;
            Assert.Equal(ResponceStatus.Ok, sms.Status);
            // The code must be exactly four digits.
            Assert.Matches("^[0-9]{4}$", sms.SmsCode);
        }

        [Fact]
        public void FindsPromocodes()
        {
            var promocodes = new PromocodeClient(SailPlay.Config());
            Assert.True(promocodes.GetPromocodeInfo("COFFEE10").Data.Promocodes.Single().CanBeApplied);
            Assert.Equal(ResponceStatus.Error, promocodes.GetPromocodeInfo("NO-SUCH-CODE").Data.Status);
            Assert.Contains(promocodes.SearchPromocode("FRIEND", SailPlay.Phone(SailPlay.Seeded)).Data.Promocodes, item => item.Number == "FRIEND20");
            // For the seeded user, with null as the second argument, exactly one promocode is
            // expected, and it is FRIEND20.
            Assert.Equal("FRIEND20", promocodes.GetPromocodesForUser(SailPlay.Phone(SailPlay.Seeded), null).Data.Promocodes.Single().Number);
        }
    }
}
