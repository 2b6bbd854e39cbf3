// Stand-in server: the account API (aws-api.shop.example/Stage): sign-in, registration, codes, profile and credit top-up.
using System.Text.Json.Nodes;

public static class AccountService
{
    public const string Host = "aws-api.shop.example";

    public static void Map(WebApplication app, ServerData data)
    {
        var g = app.MapGroup("/" + Host + "/Stage");
        IResult Ok(JsonObject o) => ServerData.JsonReply(o);
        IResult Fail(int status, string message) => ServerData.JsonReply(new JsonObject { ["message"] = message }, status);
        async Task<(JsonNode body, ServerData.Account user)> Read(HttpRequest req)
        {
            var body = await ServerData.ReadBody(req) ?? new JsonObject();
            data.Accounts.TryGetValue((string)body["email"] ?? "", out var user);
            return (body, user);
        }

        // 403: no such user or wrong password; 422: the e-mail is not verified yet.
        g.MapPost("/auth/login/email", async (HttpRequest req) =>
        {
            var (b, u) = await Read(req);
            if (u == null || u.Password == null || u.Password != (string)b["password"]) return Fail(403, "Incorrect email or password");
            return u.Verified ? Ok(data.Tokens(u)) : Fail(422, "Email not verified");
        });

        // {phone}: an SMS code and a session; {phone, code, session}: the tokens. 403: no account; 422: wrong code or session.
        g.MapPost("/auth/login/phone", async (HttpRequest req) =>
        {
            var (b, _) = await Read(req);
            var u = data.ByPhone((string)b["phone"] ?? "");
            if (u == null) return Fail(403, "No account with this phone");
            if (b["code"] == null)
            {
                u.OtpSession = Guid.NewGuid().ToString("N");
                u.Otp = ServerData.SendCode(u.Phone, "login");
                return Ok(new JsonObject { ["session"] = u.OtpSession });
            }
            if (u.Otp == null || (string)b["code"] != u.Otp || (string)b["session"] != u.OtpSession) return Fail(422, "Invalid code");
            u.Otp = null;
            return Ok(data.Tokens(u));
        });

        // A Google id token (read, not verifiable here: the sign-in stand-in's tokens are unsigned) signs in or signs up its user.
        g.MapPost("/auth/social-login", async (HttpRequest req) =>
        {
            var (b, _) = await Read(req);
            JsonNode claims = null;
            try { claims = JsonNode.Parse(Convert.FromBase64String(Pad(((string)b["idToken"]).Split('.')[1]))); } catch (Exception) { }
            if ((string)b["provider"] != "google" || (string)claims?["iss"] != "https://accounts.google.com" || (string)claims["email"] == null
                || (long)claims["exp"] <= DateTimeOffset.UtcNow.ToUnixTimeSeconds()) return Fail(403, "Invalid social token");
            string email = (string)claims["email"];
            var u = data.AddUser(email, null, (string)claims["name"], verified: true) ?? data.Accounts[email];
            return Ok(data.Tokens(u));
        });

        g.MapPost("/auth/register", async (HttpRequest req) =>
        {
            var (b, _) = await Read(req);
            var u = data.AddUser((string)b["email"], (string)b["password"], (string)b["name"], (string)b["phone"]);
            if (u == null) return Fail(422, "User already exists");
            u.Company = (string)b["companyName"];
            u.Code = ServerData.SendCode(u.Email, "verification");
            return Ok(new JsonObject { ["id"] = u.Id, ["message"] = "User registered" });
        });

        g.MapPost("/auth/verify-email", async (HttpRequest req) =>
        {
            var (b, u) = await Read(req);
            if (u == null || u.Code == null || (string)b["code"] != u.Code) return Fail(422, "Invalid code");
            u.Verified = true; u.Code = null;
            return Ok(new JsonObject { ["message"] = "Email verified" });
        });

        g.MapPost("/auth/resend-code", async (HttpRequest req) =>
        {
            var (_, u) = await Read(req);
            if (u == null || u.Verified) return Fail(422, "Nothing to verify");
            u.Code = ServerData.SendCode(u.Email, "verification");
            return Ok(new JsonObject { ["message"] = "Code resent" });
        });

        // 422 after five requests (too many attempts).
        g.MapPost("/auth/forgot-password", async (HttpRequest req) =>
        {
            var (_, u) = await Read(req);
            if (u == null) return Fail(404, "No such user");
            if (++u.ResetRequests > 5) return Fail(422, "Too many attempts");
            u.ResetCode = ServerData.SendCode(u.Email, "password reset");
            return Ok(new JsonObject { ["message"] = "Reset code sent" });
        });

        g.MapPost("/auth/reset-password", async (HttpRequest req) =>
        {
            var (b, u) = await Read(req);
            if (u == null || u.ResetCode == null || (string)b["code"] != u.ResetCode) return Fail(422, "Invalid or expired code");
            u.Password = (string)b["newPassword"]; u.ResetCode = null; u.ResetRequests = 0;
            return Ok(new JsonObject { ["message"] = "Password reset" });
        });

        // The profile; {"credit": n} spends credits (the balance can go down here, never up).
        g.MapPut("/account", async (HttpRequest req) =>
        {
            var u = data.Bearer(req);
            if (u == null) return Fail(401, "Unauthorized");
            var b = await ServerData.ReadBody(req);
            if (b?["credit"] != null)
            {
                int credit = (int)b["credit"];
                if (credit < 0 || credit > u.Credit) return Fail(403, "Credits can only be spent");
                u.Credit = credit;
            }
            return Ok(new JsonObject { ["id"] = u.Id, ["createdBy"] = u.Email, ["name"] = u.Name, ["phone"] = u.Phone, ["companyName"] = u.Company, ["credit"] = u.Credit });
        });

        // Monthly credits: only for the caller's own active ChargeBee subscription, once a month.
        g.MapPost("/credit/topup", async (HttpRequest req) =>
        {
            var u = data.Bearer(req);
            if (u == null) return Fail(401, "Unauthorized");
            var b = await ServerData.ReadBody(req) ?? new JsonObject();
            string subId = (string)b["paymentReference"] ?? "", month = DateTime.UtcNow.ToString("yyyy-MM");
            int amount = (int?)b["amount"] ?? 0;
            if (!data.Subscriptions.TryGetValue(subId, out var sub) || (string)sub["customer_id"] != u.Id || (string)sub["status"] is not ("active" or "in_trial"))
                return Fail(402, "No active subscription");
            if (amount <= 0 || (data.TopUpMonths.TryGetValue(subId, out var last) && last == month)) return Fail(409, "Already topped up this month");
            data.TopUpMonths[subId] = month;
            u.Credit += amount;
            return Ok(new JsonObject { ["balanceBefore"] = u.Credit - amount, ["amount"] = amount, ["balanceAfter"] = u.Credit });
        });
    }

    static string Pad(string b64) => b64.Replace('-', '+').Replace('_', '/').PadRight((b64.Length + 3) / 4 * 4, '=');
}
