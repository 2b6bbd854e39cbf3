// Stand-in server: the state of the account service (users, codes, signed tokens), the SSO sign-in and ChargeBee billing.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

public partial class ServerData
{
    public sealed class Account
    {
        public string Id, Email, Password, Phone, Name, Company;
        public bool Verified;
        public int Credit;
        // the last code sent by "e-mail" or "SMS" (also printed): verification, password reset, phone login (with its session)
        public string Code, ResetCode, Otp, OtpSession;
        public int ResetRequests;
    }

    // Registered users by e-mail.
    public readonly ConcurrentDictionary<string, Account> Accounts = new(StringComparer.OrdinalIgnoreCase);
    // How long an access token lives (a test may shorten it).
    public TimeSpan TokenLifetime = TimeSpan.FromHours(1);
    readonly byte[] tokenKey = RandomNumberGenerator.GetBytes(32);
    int lastAccountId = 1000;

    // ChargeBee: customers and subscriptions by id; the month of each subscription's last credit top-up.
    public readonly ConcurrentDictionary<string, JsonObject> Customers = new();
    public readonly ConcurrentDictionary<string, JsonObject> Subscriptions = new();
    public readonly ConcurrentDictionary<string, string> TopUpMonths = new();
    // SSO: codes issued by the sign-in page.
    public readonly ConcurrentDictionary<string, DateTime> SsoCodes = new();

    public Account AddUser(string email, string password, string name, string phone = "", bool verified = false)
    {
        var a = new Account { Id = Interlocked.Increment(ref lastAccountId).ToString(), Email = email, Password = password, Name = name, Phone = phone, Verified = verified };
        return Accounts.TryAdd(email, a) ? a : null;
    }

    public Account ByPhone(string phone) => Accounts.Values.FirstOrDefault(a => a.Phone == phone);
    public Account ById(string id) => Accounts.Values.FirstOrDefault(a => a.Id == id);

    // A fresh six-digit code, "sent" by printing it.
    public static string SendCode(string to, string what)
    {
        var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
        Console.WriteLine($"stub-server: to {to}: your {what} code is {code}");
        return code;
    }

    // accessToken, awsAccessToken, refreshToken: HS256 JWTs signed with the server's key, carrying accountId/id and exp.
    public JsonObject Tokens(Account a)
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), exp = now + (long)TokenLifetime.TotalSeconds;
        string Jwt(string use) => Sign(new JsonObject { ["accountId"] = a.Id, ["id"] = a.Id, ["email"] = a.Email, ["token_use"] = use, ["iat"] = now, ["exp"] = exp });
        return new JsonObject { ["accessToken"] = Jwt("access"), ["awsAccessToken"] = Jwt("aws"), ["refreshToken"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)) };
    }

    string Sign(JsonObject payload)
    {
        string head = B64("{\"alg\":\"HS256\",\"typ\":\"JWT\"}") + "." + B64(payload.ToJsonString());
        return head + "." + B64(HMACSHA256.HashData(tokenKey, Encoding.UTF8.GetBytes(head)));
    }

    static string B64(string s) => B64(Encoding.UTF8.GetBytes(s));
    static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    // The account of a request's "Bearer <access token>", if the token is ours, an access token, and unexpired.
    public Account Bearer(HttpRequest req)
    {
        var parts = req.Headers.Authorization.ToString().Replace("Bearer ", "").Split('.');
        if (parts.Length != 3 || B64(HMACSHA256.HashData(tokenKey, Encoding.UTF8.GetBytes(parts[0] + "." + parts[1]))) != parts[2]) return null;
        var payload = JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(parts[1].Replace('-', '+').Replace('_', '/').PadRight((parts[1].Length + 3) / 4 * 4, '='))));
        if ((string)payload["token_use"] != "access" || (long)payload["exp"] <= DateTimeOffset.UtcNow.ToUnixTimeSeconds()) return null;
        return ById((string)payload["accountId"]);
    }

    // Test only: the customer pays for a plan; ChargeBee then holds an active subscription for it.
    public JsonObject MarkPaid(string customerId, string itemPriceId = "PelbeRo-Simple-Mode-HKD-Monthly", int unitPrice = 9900)
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), end = DateTimeOffset.UtcNow.AddMonths(1).ToUnixTimeSeconds();
        var sub = new JsonObject
        {
            ["id"] = "sub_" + Guid.NewGuid().ToString("N")[..12], ["customer_id"] = customerId, ["status"] = "active",
            ["billing_period"] = 1, ["billing_period_unit"] = "month", ["current_term_start"] = now, ["current_term_end"] = end, ["next_billing_at"] = end,
            ["subscription_items"] = new JsonArray(new JsonObject { ["item_price_id"] = itemPriceId, ["item_type"] = "plan", ["quantity"] = 1, ["unit_price"] = unitPrice, ["amount"] = unitPrice }),
            ["meta_data"] = new JsonObject(),
        };
        Subscriptions[(string)sub["id"]] = sub;
        return sub;
    }
}
