// Stand-in server: the catalogue API (backend-uat.shop.example): lists, item files (asset bundles) and images.
using System.Text.Json.Nodes;

public static class CatalogueService
{
    public const string Host = "backend-uat.shop.example";

    public static void Map(WebApplication app, ServerData data)
    {
        var g = app.MapGroup("/" + Host);
        g.MapGet("/Actions/getCategoryList", () => List(data, "categories"));
        g.MapGet("/Actions/getTemplateModelList", () => List(data, "models"));
        g.MapGet("/Actions/getTemplateTilesList", () => List(data, "tiles"));
        g.MapGet("/Actions/getTemplateMaterialList", () => List(data, "materials"));
        g.MapGet("/Actions/getTemplateSceneList", () => List(data, "scenes"));

        // FileURL of furniture, materials and flats: POST {"fileId"} (flats send "FileId") -> stand-in AssetBundle bytes.
        g.MapPost("/Actions/getTemplateFileById@{platform}", async (HttpRequest req, string platform) =>
        {
            var body = await ServerData.ReadBody(req);
            string id = (string)(body?["fileId"] ?? body?["FileId"]);
            var bundle = id == null ? null : data.Json("bundles")[id];
            if (bundle == null)
            {
                Console.WriteLine($"stub-server: no file '{id}' for getTemplateFileById@{platform}");
                return Results.NotFound();
            }
            return Results.Bytes(System.Text.Encoding.UTF8.GetBytes(bundle.ToJsonString()), "application/octet-stream");
        });

        // Icons (IconURL = root + "/" + icon) and tile textures (root + "/" + apiGetFileUrl): small PNGs.
        g.MapGet("/Files/{**path}", (string path) =>
        {
            string color = (string)data.Json("images")[path];
            if (color != null) return Results.Bytes(data.Png(color), "image/png");
            Console.WriteLine($"stub-server: 404 GET /{Host}/Files/{path}");
            return Results.NotFound();
        });

        // Home page estate cards: {"data":[{displayName, image: base64 PNG}]}.
        g.MapGet("/APAPI/ListAddressRecommendation", () =>
        {
            var list = new JsonArray();
            foreach (var estate in data.Json("estates").AsArray())
                list.Add(new JsonObject
                {
                    ["displayName"] = (string)estate["estateName"],
                    ["image"] = Convert.ToBase64String(data.Png((string)estate["imageColor"], 64)),
                });
            return ServerData.JsonReply(new JsonObject { ["data"] = list });
        });
    }

    static IResult List(ServerData data, string name) => ServerData.JsonReply(new JsonObject { ["data"] = data.Json(name) });
}
