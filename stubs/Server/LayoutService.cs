// Stand-in server: the layout service (layoutservice.example): service-account login and the flat address search; its floor-plan
// host (floorplan-api.example) serves a flat's floor plan to the same service token.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

public static class LayoutService
{
    public const string Host = "layoutservice.example", PlanHost = "floorplan-api.example";
    public static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

    public static void Map(WebApplication app, ServerData data)
    {
        var g = app.MapGroup("/" + Host);

        // POST {email,password} with header stk (MainController.TimeTokenEnc) -> {"success":true,"token":"…"}.
        g.MapPost("/Login/apiUserLogin", async (HttpRequest req) =>
        {
            if (!StkValid(req.Headers["stk"]))
                return Fail("invalid stk");
            var body = await ServerData.ReadBody(req);
            string email = (string)body?["email"], password = (string)body?["password"];
            bool known = data.Json("layout-users").AsArray()
                .Any(u => (string)u["email"] == email && (string)u["password"] == password);
            if (!known)
                return Fail("wrong email or password");
            string token = "lt_" + Guid.NewGuid().ToString("N");
            data.LayoutTokens[token] = DateTime.UtcNow + TokenLifetime;
            return ServerData.JsonReply(new JsonObject { ["success"] = true, ["token"] = token });
        });

        // POST {region,district,estatename} with Authorization: Bearer <token> -> {"data":[one item per flat]}.
        g.MapPost("/Actions/BusinessCrossOver/address/all", async (HttpRequest req) =>
        {
            if (!Authorized(req, data))
                return Fail("invalid or expired token");
            var body = await ServerData.ReadBody(req);
            string region = (string)body?["region"] ?? "", district = (string)body?["district"] ?? "", estateName = (string)body?["estatename"] ?? "";

            var list = new JsonArray();
            foreach (var estate in data.Json("estates").AsArray())
            {
                if (region != "" && (string)estate["region"] != region) continue;
                if (district != "" && (string)estate["district"] != district) continue;
                if (estateName != "" && !((string)estate["estateName"]).Contains(estateName, StringComparison.OrdinalIgnoreCase)) continue;
                foreach (var flat in estate["flats"].AsArray())
                    list.Add(new JsonObject
                    {
                        ["addressId"] = (string)flat["addressId"],
                        ["region"] = (string)estate["region"],
                        ["district"] = (string)estate["district"],
                        ["estateName"] = (string)estate["estateName"],
                        ["phase"] = (string)flat["phase"],
                        ["tower"] = (string)flat["tower"],
                        ["floor"] = (string)flat["floor"],
                        ["room"] = (string)flat["room"],
                    });
            }
            return ServerData.JsonReply(new JsonObject { ["data"] = list });
        });

        // GET with Authorization: Bearer <token> -> {"data":{the flat's address, floorPlanJson: its plan (data/floorplans.json) as a JSON string}}.
        app.MapGet("/" + PlanHost + "/Actions/BusinessCrossOver/GetAddress/{id}", (HttpRequest req, string id) =>
        {
            if (!Authorized(req, data))
                return Fail("invalid or expired token");
            foreach (var estate in data.Json("estates").AsArray())
                foreach (var flat in estate["flats"].AsArray().Where(f => (string)f["addressId"] == id))
                    return ServerData.JsonReply(new JsonObject
                    {
                        ["data"] = new JsonObject
                        {
                            ["addressId"] = id, ["region"] = (string)estate["region"], ["district"] = (string)estate["district"],
                            ["estateName"] = (string)estate["estateName"], ["phase"] = (string)flat["phase"], ["tower"] = (string)flat["tower"],
                            ["floor"] = (string)flat["floor"], ["room"] = (string)flat["room"],
                            ["floorPlanJson"] = data.Json("floorplans")[(string)flat["plan"]]?.ToJsonString() ?? "",
                        }
                    });
            return ServerData.JsonReply(new JsonObject { ["success"] = false, ["message"] = "no address " + id }, 404);
        });
    }

    static bool Authorized(HttpRequest req, ServerData data)
    {
        string auth = req.Headers.Authorization;
        string token = auth != null && auth.StartsWith("Bearer ") ? auth.Substring(7).Trim() : "";
        return data.LayoutTokens.TryGetValue(token, out var expiry) && expiry >= DateTime.UtcNow;
    }

    static IResult Fail(string message) =>
        ServerData.JsonReply(new JsonObject { ["success"] = false, ["message"] = message }, 401);

    // stk = AES(key, salt as in MainController.TimeTokenEnc) of unix seconds * (19*89); valid within 10 minutes.
    static bool StkValid(string stk)
    {
        if (string.IsNullOrEmpty(stk)) return false;
        try
        {
            var keyIv = Rfc2898DeriveBytes.Pbkdf2("<KEY>", Encoding.ASCII.GetBytes("<SALT_PLACEHOLDER>"), 1000, HashAlgorithmName.SHA1, 48);
            using var aes = Aes.Create();
            aes.Key = keyIv[..32];
            aes.IV = keyIv[32..];
            var plain = aes.DecryptCbc(Convert.FromBase64String(stk), aes.IV);
            long seconds = long.Parse(Encoding.Unicode.GetString(plain)) / (19 * 89);
            return Math.Abs(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - seconds) <= 600;
        }
        catch (Exception e) when (e is FormatException or CryptographicException or OverflowException)
        {
            return false;
        }
    }
}
