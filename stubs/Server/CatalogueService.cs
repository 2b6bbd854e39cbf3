// Stand-in server: the catalogue API (backend-uat.shop.example): lists, item files (asset bundles), images and the user's saved designs.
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

        // My projects (Authorization: Bearer <account access token>): the list {"data":[{saveId, name, targetSceneId, isDesignFinished,
        // doneRender}]}, one design {"data":{…, saveJson: the saved design as a JSON string}}, and removing one.
        IResult Refuse(int status, string message) => ServerData.JsonReply(new JsonObject { ["success"] = false, ["message"] = message }, status);
        // the designs of data/designs.json that the account has not removed; null for a bad token
        List<JsonNode> Designs(HttpRequest req, out string owner)
        {
            string id = owner = data.Bearer(req)?.Id;
            return id == null ? null : data.Json("designs").AsArray().Where(d => !data.RemovedDesigns.ContainsKey(id + "/" + (string)d["saveId"])).ToList();
        }
        g.MapGet("/Actions/ListDesign", (HttpRequest req) =>
        {
            var designs = Designs(req, out _);
            if (designs == null) return Refuse(401, "unauthorized");
            designs.ForEach(d => d.AsObject().Remove("saveJson"));
            return ServerData.JsonReply(new JsonObject { ["data"] = new JsonArray(designs.Select(d => d.DeepClone()).ToArray()) });
        });
        g.MapGet("/Actions/GetDesign/{id}", (HttpRequest req, string id) =>
        {
            var designs = Designs(req, out _);
            var design = designs?.FirstOrDefault(d => (string)d["saveId"] == id)?.DeepClone();
            if (design == null) return Refuse(designs == null ? 401 : 404, "no design " + id);
            design["saveJson"] = design["saveJson"].ToJsonString();
            return ServerData.JsonReply(new JsonObject { ["data"] = design });
        });
        g.MapDelete("/Actions/RemoveDesign/{id}", (HttpRequest req, string id) =>
        {
            var designs = Designs(req, out var owner);
            if (designs?.Any(d => (string)d["saveId"] == id) != true) return Refuse(designs == null ? 401 : 404, "no design " + id);
            data.RemovedDesigns[owner + "/" + id] = true;
            return ServerData.JsonReply(new JsonObject { ["success"] = true });
        });
    }

    static IResult List(ServerData data, string name) => ServerData.JsonReply(new JsonObject { ["data"] = data.Json(name) });
}
