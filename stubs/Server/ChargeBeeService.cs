// Stand-in server: ChargeBee billing (billing-test.shop.example/api/v2): customers, subscriptions, hosted checkout and portal pages.
// Nobody pays here: a checkout page is only a URL, so a customer has no active subscription unless a test marks it paid.
using System.Text.Json.Nodes;

public static class ChargeBeeService
{
    public const string Host = "billing-test.shop.example";

    public static void Map(WebApplication app, ServerData data)
    {
        // The filter below lets through any Authorization header that starts with "Basic ",
        // whatever key it carries, while ChargeBee itself rejects a key that is not the site's.
        var g = app.MapGroup("/" + Host + "/api/v2");
        // every call needs the site's API key (Basic auth)
        g.AddEndpointFilter(async (ctx, next) => ctx.HttpContext.Request.Headers.Authorization.ToString().StartsWith("Basic ")
            ? await next(ctx) : ServerData.JsonReply(new JsonObject { ["message"] = "api key missing", ["api_error_code"] = "api_authentication_failed" }, 401));
        IResult Error(int status, string message) => ServerData.JsonReply(new JsonObject { ["message"] = message, ["api_error_code"] = "resource_not_found" }, status);
        JsonObject Entry(JsonObject sub) => new() { ["subscription"] = sub.DeepClone(), ["customer"] = data.Customers.GetValueOrDefault((string)sub["customer_id"])?.DeepClone() };
        long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        // ?id[is]=<id>&limit=<n>
        g.MapGet("/customers", (HttpRequest req) =>
        {
            string id = req.Query["id[is]"];
            int limit = int.TryParse(req.Query["limit"], out var l) ? l : 10;
            var list = new JsonArray();
            // The list is cut at limit and carries no next_offset, so unlike ChargeBee there is no
            // paging past it, and id[is] is the only filter read.
            foreach (var c in data.Customers.Values.Where(c => id == null || (string)c["id"] == id).Take(limit)) list.Add(new JsonObject { ["customer"] = c.DeepClone() });
            return ServerData.JsonReply(new JsonObject { ["list"] = list });
        });

        g.MapPost("/customers", (HttpRequest req) =>
        {
            var f = req.Form;
            string id = f["id"].Count > 0 ? (string)f["id"] : "cus_" + Guid.NewGuid().ToString("N")[..12];
            var c = new JsonObject { ["id"] = id, ["first_name"] = (string)f["first_name"], ["email"] = (string)f["email"], ["created_at"] = Now(), ["object"] = "customer" };
            if (!data.Customers.TryAdd(id, c)) return ServerData.JsonReply(new JsonObject { ["message"] = "The value " + id + " is already present.", ["api_error_code"] = "duplicate_entry" }, 400);
            return ServerData.JsonReply(new JsonObject { ["customer"] = c.DeepClone() });
        });

        // ?customer_id[is]=<id>&status[in]=[active,in_trial]
        g.MapGet("/subscriptions", (HttpRequest req) =>
        {
            string cid = req.Query["customer_id[is]"], statuses = req.Query["status[in]"];
            var wanted = statuses?.Trim('[', ']').Split(',');
            var list = new JsonArray();
            foreach (var s in data.Subscriptions.Values.Where(s => (cid == null || (string)s["customer_id"] == cid) && (wanted == null || wanted.Contains((string)s["status"]))))
                list.Add(Entry(s));
            return ServerData.JsonReply(new JsonObject { ["list"] = list });
        });

        // meta_data (a JSON object) replaces the subscription's meta data
        g.MapPost("/subscriptions/{id}/update_for_items", (string id, HttpRequest req) =>
        {
            if (!data.Subscriptions.TryGetValue(id, out var sub)) return Error(404, "Subscription not found");
            if (req.Form["meta_data"].Count > 0) sub["meta_data"] = JsonNode.Parse((string)req.Form["meta_data"]);
            return ServerData.JsonReply(Entry(sub));
        });

        g.MapPost("/hosted_pages/checkout_new_for_items", (HttpRequest req) =>
        {
            string cid = req.Form["customer[id]"], plan = req.Form["subscription_items[item_price_id][0]"];
            if (cid == null || !data.Customers.ContainsKey(cid) || string.IsNullOrEmpty(plan)) return Error(404, "Customer or item price not found");
            string id = Guid.NewGuid().ToString("N")[..16];
            return ServerData.JsonReply(new JsonObject { ["hosted_page"] = new JsonObject
            {
                ["id"] = id, ["type"] = "checkout_new", ["url"] = $"https://{Host}/pages/v3/{id}/", ["state"] = "created",
                ["created_at"] = Now(), ["expires_at"] = Now() + 3600, ["object"] = "hosted_page",
            } });
        });

        g.MapPost("/portal_sessions", (HttpRequest req) =>
        {
            string cid = req.Form["customer[id]"];
            if (cid == null || !data.Customers.ContainsKey(cid)) return Error(404, "Customer not found");
            string id = "portal_" + Guid.NewGuid().ToString("N")[..12], token = Guid.NewGuid().ToString("N");
            return ServerData.JsonReply(new JsonObject { ["portal_session"] = new JsonObject
            {
                ["id"] = id, ["token"] = token, ["access_url"] = $"https://{Host}/portal/v2/access/{token}", ["status"] = "created", ["customer_id"] = cid,
                ["redirect_url"] = (string)req.Form["redirect_url"], ["created_at"] = Now(), ["expires_at"] = Now() + 3600, ["object"] = "portal_session",
            } });
        });
    }
}
