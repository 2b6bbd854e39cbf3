// Stand-in server: the SSO sign-in (Azure AD B2C, sample-tenant.b2clogin.example) and the redirect page it returns to
// (redirect.sample-shop.example), whose script reports the result to the app as {"Success","code"}.
using System.Text.Json.Nodes;

public static class SsoService
{
    public const string Host = "sample-tenant.b2clogin.example", RedirectHost = "redirect.sample-shop.example";

    public static void Map(WebApplication app, ServerData data)
    {
        // The sign-in page: the stand-in user signs in at once; the browser goes on to redirect_uri?code=… (kept on this server).
        app.MapGet("/" + Host + "/{tenant}/oauth2/v2.0/authorize", (HttpRequest req) =>
        {
            if (req.Query["response_type"] != "code" || !Uri.TryCreate(req.Query["redirect_uri"], UriKind.Absolute, out var back))
                return Results.BadRequest();
            string code = Guid.NewGuid().ToString("N");
            data.SsoCodes[code] = DateTime.UtcNow.AddMinutes(10);
            // Unlike an OAuth 2.0 server, this does not return the request's state with the code.
            return Results.Redirect("/" + back.Host + back.AbsolutePath + "?code=" + code);
        });

        // The redirect page: a code the sign-in issued (once, unexpired) is a success.
        app.MapGet("/" + RedirectHost + "/", (string code) =>
        {
            bool ok = code != null && data.SsoCodes.TryRemove(code, out var until) && until > DateTime.UtcNow;
            return ServerData.JsonReply(new JsonObject { ["Success"] = ok ? "true" : "false", ["code"] = ok ? code : "" });
        });
    }
}
