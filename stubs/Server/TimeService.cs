// Stand-in server: the time API (timeapi.io): this machine's clock.
using System.Text.Json.Nodes;

public static class TimeService
{
    public const string Host = "timeapi.io";

    public static void Map(WebApplication app, ServerData data)
    {
        app.MapGet("/" + Host + "/api/v1/time/current/unix", () =>
            ServerData.JsonReply(new JsonObject { ["unix_timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() }));
    }
}
