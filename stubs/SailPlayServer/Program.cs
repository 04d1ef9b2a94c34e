// Stands in for SailPlay's API server: serves the calls that the Awesome.Iiko.SailPlayClients library makes
// (and the plug-in's update check) on loopback. Users, purchases and points live in memory, seeded from data.json.
// Start: dotnet run --project stubs/SailPlayServer [--urls http://127.0.0.1:5080/]
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.WebUtilities;

var json = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower, IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip };
var d = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), json)!;
var tokens = new HashSet<string>();
var purchases = new List<Purchase>();
var gate = new object();
int lastUserId = d.Users.Max(u => int.Parse(u.Id)), lastPurchaseId = 0;

var builder = WebApplication.CreateBuilder(args);
if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

IResult Ok(object body)
{
    var node = JsonSerializer.SerializeToNode(body, json)!.AsObject();
    node["status"] = "ok";
    return Results.Text(node.ToJsonString(), "application/json");
}
IResult Err(string message) => Results.Json(new { Status = "error", Message = message }, json);
string? Digits(string? s) => s == null ? null : new string(s.Where(char.IsDigit).ToArray());
User? Find(string? phone, string? oid) =>
    phone != null ? d.Users.Find(u => u.Phone == Digits(phone)) : oid != null ? d.Users.Find(u => u.OriginUserId == oid) : null;
bool Taken(string? phone, string? oid) => (phone != null && Find(phone, null) != null) || (oid != null && Find(null, oid) != null);
bool Fits(MarketingAction a, User? u) => a.Tag == null || u?.Tags.Contains(a.Tag) == true;
int Remaining(MarketingAction a, User u) => a.LimitPerUser - purchases.Count(x => x.UserId == u.Id && x.Actions.Contains(a.Id));
bool CanApply(Promo p, User? u) => !p.Expired && (p.Owner == null || p.Owner == u?.Id) && (p.MaxUses == 0 || p.Used < p.MaxUses);
object PromoJson(Promo p, User? u) => new
{
    p.Number, CanBeApplied = CanApply(p, u), IsExpired = p.Expired, AppliedCount = p.Used, IsPublished = true,
    Group = new { Id = p.Group, Name = p.Group, Enabled = true, Type = 1, Status = 1 },
};
object UserJson(User u, bool history) => new
{
    u.Id, u.Phone, u.OriginUserId, u.FirstName, u.LastName, u.MiddleName, u.Sex, u.BirthDate,
    Points = new { Confirmed = u.Points, Total = u.Points + u.Spent, u.Spent, Unconfirmed = 0, SpentExtra = 0 },
    History = history
        ? purchases.Where(x => x.UserId == u.Id).Select(x => new
        {
            x.Id, Action = "purchase", ActionDate = x.Date, IsCompleted = true, PointsDelta = x.Earned - x.Writeoff,
            x.OrderNum, x.Price, DebitedPointsDelta = x.Writeoff, StoreDepartmentId = d.StoreDepartment.Id,
        })
        : null,
};
IEnumerable<string> Codes(string? s) =>
    s == null ? [] : s.TrimStart().StartsWith('[')
        ? JsonSerializer.Deserialize<string?[]>(s)!.Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => c!)
        : s.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);

// The cart: {"1": {sku, price (of the whole position), quantity, min_price, ...}, "2": ...}.
Calc? CalcCart(User? u, string? cart, string? codes)
{
    Dictionary<string, Pos>? items;
    try { items = cart == null ? null : JsonSerializer.Deserialize<Dictionary<string, Pos>>(cart, json); }
    catch (JsonException) { items = null; }
    if (items == null || items.Count == 0) return null;
    var promos = Codes(codes).Select(n => d.Promocodes.Find(p => p.Number.Equals(n, StringComparison.OrdinalIgnoreCase)))
        .OfType<Promo>().Where(p => CanApply(p, u)).Distinct().ToList();
    var lines = items.Select((i, k) =>
    {
        var off = Math.Min(100, promos.Where(p => p.Skus == null || p.Skus.Contains(i.Value.Sku, StringComparer.OrdinalIgnoreCase)).Sum(p => p.DiscountPercent));
        var price = Math.Min(i.Value.Price, Math.Max(i.Value.MinPrice ?? 0, Math.Round(i.Value.Price * (100 - off) / 100, 2)));
        return new
        {
            Num = int.TryParse(i.Key, out var n) ? n : k + 1, Product = new { i.Value.Sku }, i.Value.Price, NewPrice = price,
            i.Value.Quantity, d.PointsRate, Points = (int)(price * d.PointsRate), DiscountPoints = 0,
            DiscountPointsMax = (int)(price * d.PointsWriteoffShare),
        };
    }).OrderBy(l => l.Num).ToList();
    var total = lines.Sum(l => l.NewPrice);
    var met = d.MarketingActions.Where(a => Fits(a, u) && total >= a.MinTotal && (a.LimitPerUser == 0 || u == null || Remaining(a, u) > 0)).ToList();
    int extra = met.Sum(a => a.ExtraPoints), max = lines.Sum(l => l.DiscountPointsMax);
    var body = new
    {
        MarketingActionsApplied = met,
        PossibleMarketingActions = met.Where(a => a.Rewards.Count > 0), // gifts the guest may take
        Recommendations = u?.Attributes.GetValueOrDefault("Recommended Dish") ?? [],
        Cart = new
        {
            PositionsCount = lines.Count, TotalPrice = total, TotalPoints = (int)(total * d.PointsRate) + extra,
            ExtraPoints = new { PointsDelta = extra }, TotalDiscountPointsMax = max,
            TotalDiscountPointsMaxForUser = Math.Min(max, u?.Points ?? 0), Positions = lines,
        },
    };
    return new Calc(body, total, extra, max, met, promos);
}

app.MapPost("/api/v2/login", async (HttpRequest r) =>
{
    var f = QueryHelpers.ParseQuery(await new StreamReader(r.Body).ReadToEndAsync());
    var s = d.StoreDepartment;
    if (f["store_department_id"] != s.Id.ToString() || f["store_department_key"] != s.Key.ToString() || f["pin_code"] != s.PinCode.ToString())
        return Err("Wrong store_department_id, store_department_key or pin_code");
    var token = Guid.NewGuid().ToString("N");
    lock (gate) tokens.Add(token);
    return Ok(new { Token = token, Enabled = true });
});

app.MapGet("/{project}/plugin/{releaseType}/version", (string project, string releaseType) =>
    d.PluginVersions.TryGetValue(project, out var v) && v.TryGetValue(releaseType, out var version) ? Results.Text(version) : Results.NotFound());

app.MapGet("/api/{**path}", (string path, HttpRequest r) =>
{
    string? Q(string k) => string.IsNullOrWhiteSpace(r.Query[k].ToString()) ? null : r.Query[k].ToString();
    void Fill(User u)
    {
        u.FirstName = Q("first_name") ?? u.FirstName;
        u.LastName = Q("last_name") ?? u.LastName;
        u.MiddleName = Q("middle_name") ?? u.MiddleName;
        u.BirthDate = Q("birth_date") ?? u.BirthDate;
        if (int.TryParse(Q("sex"), out var sex)) u.Sex = sex;
    }
    var p = path.Trim('/');
    lock (gate)
    {
        if (Q("token") is not { } token || !tokens.Contains(token) || Q("store_department_id") != d.StoreDepartment.Id.ToString())
            return Err("Not authorized: a valid token and store_department_id are required");
        var user = Find(Q("user_phone"), Q("origin_user_id"));
        var needsUser = p is "v2/users/info" or "v2/users/update" or "v2/users/tags/list" or "v2/users/attributes/get-values-by-user"
            or "v2/marketing-actions/balance" or "v2/promocodes/list-for-user";
        if (user == null && p != "v2/users/add" && (needsUser || Q("user_phone") != null || Q("origin_user_id") != null))
            return Err("User not found");
        switch (p)
        {
            case "v2/users/add":
                var (phone, oid) = (Digits(Q("user_phone")), Q("origin_user_id"));
                if (phone == null && oid == null) return Err("user_phone or origin_user_id is required");
                if (Taken(phone, oid)) return Err("User already exists");
                user = new User { Id = (++lastUserId).ToString(), Phone = phone, OriginUserId = oid };
                Fill(user);
                d.Users.Add(user);
                return Ok(UserJson(user, false));
            case "v2/users/info":
                return Ok(UserJson(user!, Q("history") == "1"));
            case "v2/users/update":
                if ((Q("new_phone") ?? Q("add_phone")) is { } newPhone)
                {
                    if (Q("add_phone") != null && user!.Phone != null) return Err("User already has a phone");
                    if (Taken(newPhone, null)) return Err("Phone is taken by another user");
                    user!.Phone = Digits(newPhone);
                }
                Fill(user!);
                return Ok(UserJson(user!, false));
            case "v2/users/merge":
                var (from, to) = (Find(Q("from_phone"), Q("from_oid")), Find(Q("to_phone"), Q("to_oid")));
                if (from == null || to == null || from == to) return Err("Users to merge not found");
                to.Points += from.Points;
                to.Spent += from.Spent;
                to.OriginUserId = from.OriginUserId ?? to.OriginUserId;
                purchases.ForEach(x => x.UserId = x.UserId == from.Id ? to.Id : x.UserId);
                d.Users.Remove(from);
                return Ok(UserJson(to, true));
            case "v2/users/tags/list":
                return Ok(new { Events = user!.Tags.Select((t, i) => new { Id = (i + 1).ToString(), Name = t }) });
            case "v2/users/attributes/get-values-by-user":
                return Ok(new
                {
                    Result = user!.Attributes.ToDictionary(a => a.Key, a => new[] { new { Value = new { RefType = "product", RefId = string.Join(", ", a.Value) } } }),
                });
            case "v2/marketing-actions/list":
                return Ok(new { MarketingActions = d.MarketingActions.Where(a => Fits(a, user)) });
            case "v2/marketing-actions/balance":
                return Ok(new
                {
                    MarketingActionsInfo = d.MarketingActions.Where(a => Fits(a, user))
                        .Select(a => new { a.Id, a.Name, a.Alias, RemainingCount = a.LimitPerUser > 0 ? Remaining(a, user!) : (int?)null }),
                });
            case "v2/marketing-actions/calc":
                return CalcCart(user, Q("cart"), Q("promocodes")) is { } calc ? Ok(calc.Body) : Err("cart must be a JSON object of positions");
            case "v2/purchases/new":
                if (Q("order_num") is not { } orderNum) return Err("order_num is required");
                if (purchases.Any(x => x.OrderNum == orderNum)) return Err($"Purchase {orderNum} already exists");
                if (CalcCart(user, Q("cart"), Q("promocodes")) is not { } c) return Err("cart must be a JSON object of positions");
                var writeoff = (int)decimal.Parse(Q("discount_points_writeoff") ?? "0", CultureInfo.InvariantCulture);
                if (writeoff < 0 || writeoff > 0 && (user == null || writeoff > Math.Min(c.Max, user.Points)))
                    return Err("discount_points_writeoff is more than the user may write off");
                var purchase = new Purchase
                {
                    Id = ++lastPurchaseId, OrderNum = orderNum, UserId = user?.Id, Price = c.Total - writeoff, Writeoff = writeoff,
                    Earned = user == null ? 0 : (int)((c.Total - writeoff) * d.PointsRate) + c.Extra, Date = DateTimeOffset.Now,
                    Promos = c.Promos, Actions = c.Met.Select(a => a.Id).ToList(),
                };
                purchases.Add(purchase);
                c.Promos.ForEach(x => x.Used++);
                if (user != null) { user.Points += purchase.Earned - writeoff; user.Spent += writeoff; }
                return Ok(new
                {
                    Purchase = new
                    {
                        purchase.Id, purchase.OrderNum, purchase.Price, PointsDelta = purchase.Earned - writeoff, purchase.UserId,
                        PurchaseDate = purchase.Date, CompletedDate = purchase.Date, IsCompleted = true, StoreDepartmentId = d.StoreDepartment.Id.ToString(),
                    },
                    Cart = c.Body,
                });
            case "v1/purchases/delete":
                if (purchases.Find(x => x.OrderNum == Q("order_num")) is not { } gone) return Err("Purchase not found");
                purchases.Remove(gone);
                gone.Promos.ForEach(x => x.Used--);
                if (d.Users.Find(u => u.Id == gone.UserId) is { } owner) { owner.Points -= gone.Earned - gone.Writeoff; owner.Spent -= gone.Writeoff; }
                return Ok(new { gone.Id, gone.OrderNum });
            case "v2/sender/messages/send/sms-code":
                if (Q("phone") is not { } smsPhone) return Err("phone is required");
                // No SMS is sent here: the text, with $[sms_code] replaced by a random code from
                // 1000 to 9999, is only written to the console, while SailPlay's sender delivers
                // the message to the phone.
                var code = Random.Shared.Next(1000, 10000).ToString();
                Console.WriteLine($"SMS to {smsPhone}: {(Q("text") ?? "$[sms_code]").Replace("$[sms_code]", code)}");
                return Ok(new { SmsCode = code });
            case "v2/promocodes/info":
                return d.Promocodes.Find(x => x.Number.Equals(Q("number"), StringComparison.OrdinalIgnoreCase)) is { } info
                    ? Ok(new { Promocodes = new[] { PromoJson(info, user) } }) : Err("Promocode not found");
            case "v2/promocodes/search":
                return Ok(new
                {
                    Promocodes = d.Promocodes.Where(x => x.Number.Contains(Q("number") ?? "", StringComparison.OrdinalIgnoreCase) && (x.Owner == null || x.Owner == user?.Id))
                        .Select(x => PromoJson(x, user)),
                });
            case "v2/promocodes/list-for-user":
                return Ok(new
                {
                    Promocodes = d.Promocodes.Where(x => x.Owner == user!.Id && (Q("number") == null || x.Number.Equals(Q("number"), StringComparison.OrdinalIgnoreCase)))
                        .Select(x => PromoJson(x, user)),
                });
            default:
                return Results.Json(new { Status = "error", Message = $"Unknown method {p}" }, json, statusCode: 404);
        }
    }
});

app.Run();

class Data
{
    public Dept StoreDepartment = new();
    public decimal PointsRate, PointsWriteoffShare;
    public Dictionary<string, Dictionary<string, string>> PluginVersions = new();
    public List<Promo> Promocodes = new();
    public List<MarketingAction> MarketingActions = new();
    public List<User> Users = new();
}
class Dept { public int Id, Key, PinCode; }
class Promo
{
    public string Number = "", Group = "";
    public decimal DiscountPercent;
    public List<string>? Skus;
    public string? Owner;
    public int MaxUses;
    public bool Expired;
    [JsonIgnore] public int Used;
}
class MarketingAction
{
    public string Id = "", Alias = "", Name = "";
    public string? ClientMsg, Tag;
    public decimal MinTotal;
    public int ExtraPoints, LimitPerUser;
    public List<Reward> Rewards = new();
}
class Reward { public string Type = "gift"; public decimal GiftPrice; public List<string> Skus = new(); }
class User
{
    public string Id = "";
    public string? Phone, OriginUserId, FirstName, LastName, MiddleName, BirthDate;
    public int Sex, Points, Spent;
    public List<string> Tags = new();
    public Dictionary<string, List<string>> Attributes = new();
}
class Pos { public string Sku = ""; public decimal Price, Quantity; public decimal? MinPrice; }
class Purchase
{
    public int Id, Earned, Writeoff;
    public string OrderNum = "";
    public string? UserId;
    public decimal Price;
    public DateTimeOffset Date;
    public List<Promo> Promos = new();
    public List<string> Actions = new();
}
record Calc(object Body, decimal Total, int Extra, int Max, List<MarketingAction> Met, List<Promo> Promos);
