// Stand-in server: the app version service (versionservice.example): latest store versions.
using System.Text.Json.Nodes;

public static class VersionService
{
    public const string Host = "versionservice.example";

    public static void Map(WebApplication app, ServerData data)
    {
        app.MapGet("/" + Host + "/api/app/version", () => ServerData.JsonReply(new JsonObject
        {
            ["ios"] = new JsonObject { ["version"] = "1.0" },
            ["android"] = new JsonObject { ["version"] = "1.0" },
        }));
    }
}
