// Stand-in server: the AI servers: the ComfyUI job hosts (uploads, workflows, jobs, results), the functions host's change-style, the render
// API (style lists and pictures, masks, render tasks with progress, upscale) and the account API's media list. Nothing is really drawn:
// every job's picture is computed from the uploaded one (ServerData.Render).
using System.Text.Json.Nodes;

public static class AIService
{
    public static readonly string[] ComfyHosts = { "ai.service.example", "comfy-jobs.example", "imagegen.example" };
    public const string RenderHost = "render-api.example", FunctionsHost = "functions-uat.shop.example";

    public static void Map(WebApplication app, ServerData data)
    {
        IResult Json(JsonNode o, int status = 200) => ServerData.JsonReply(o, status);
        IResult Off() => Json(new JsonObject { ["message"] = "The AI server is under maintenance" }, 503);
        static async Task<byte[]> Read(IFormFile f) { using var ms = new MemoryStream(); await f.CopyToAsync(ms); return ms.ToArray(); }

        foreach (var host in ComfyHosts)
        {
            var g = app.MapGroup("/" + host + "/api");
            g.AddEndpointFilter(async (ctx, next) => data.AIServerOn ? await next(ctx) : Off());
            // multipart image + subfolder -> {name, subfolder, type}
            g.MapPost("/upload/image", async (HttpRequest req) =>
            {
                var form = await req.ReadFormAsync();
                var file = form.Files["image"];
                if (file == null) return Json(new JsonObject { ["error"] = "No image" }, 400);
                // A second upload with the same subfolder and file name overwrites the stored
                // bytes, while ComfyUI keeps the old file and saves the new one under a numbered
                // name unless overwrite is asked for.
                data.AIFiles[$"input/{form["subfolder"]}/{file.FileName}"] = await Read(file);
                return Json(new JsonObject { ["name"] = file.FileName, ["subfolder"] = form["subfolder"].ToString(), ["type"] = "input" });
            });
            // {"prompt": workflow}: the first LoadImage node's picture, saved by the SaveImage node (scaled by an ImageScaleBy node) -> {prompt_id}
            g.MapPost("/prompt", async (HttpRequest req) =>
            {
                // Only the first LoadImage picture, the SaveImage prefix and an ImageScaleBy
                // factor are read and every other node is ignored, while ComfyUI runs the whole
                // workflow graph; the reply carries only prompt_id.
                var nodes = (await ServerData.ReadBody(req))?["prompt"] as JsonObject;
                string Input(string cls, string key) => nodes?.Select(n => n.Value?["class_type"]?.ToString() == cls ? n.Value["inputs"]?[key]?.ToString() : null).FirstOrDefault(v => v != null);
                string image = Input("LoadImage", "image"), prefix = Input("SaveImage", "filename_prefix");
                if (image == null || prefix == null || !data.AIFiles.TryGetValue("input/" + image, out var bytes))
                    return Json(new JsonObject { ["error"] = new JsonObject { ["message"] = "Prompt outputs failed validation: " + image } }, 400);
                return Json(new JsonObject { ["prompt_id"] = data.QueueAIJob(bytes, prefix, double.Parse(Input("ImageScaleBy", "scale_by") ?? "1")) });
            });
            g.MapGet("/jobs/{id}", (string id) =>
            {
                if (!data.AIJobs.TryGetValue(id, out var job)) return Json(new JsonObject { ["error"] = "No such job" }, 404);
                if (DateTime.UtcNow < job.Done) return Json(new JsonObject { ["id"] = id, ["status"] = "in_progress" });
                return Json(new JsonObject
                {
                    ["id"] = id, ["status"] = "completed", ["outputs_count"] = 1,
                    ["preview_output"] = new JsonObject { ["filename"] = job.File, ["subfolder"] = job.Subfolder, ["type"] = "output" },
                });
            });
            g.MapGet("/view", (string filename, string subfolder, string type) =>
                data.AIFiles.TryGetValue($"{type ?? "output"}/{subfolder}/{filename}", out var png) ? Results.Bytes(png, "image/png") : Results.NotFound());
        }

        // Functions host: the change-style job (multipart style and room pictures) queued on the job hosts -> {prompt_id}
        app.MapPost($"/{FunctionsHost}/api/pelbero/change-style", async (HttpRequest req) =>
        {
            if (!data.AIServerOn) return Off();
            var form = await req.ReadFormAsync();
            foreach (var f in form.Files) data.AIFiles[$"input/{form[f.Name + "Subfolder"]}/{form[f.Name + "FileName"]}"] = await Read(f);
            var room = form.Files["processimage"];
            if (room == null || string.IsNullOrEmpty(form["outputFilenamePrefix"])) return Json(new JsonObject { ["error"] = "No process image" }, 400);
            return Json(new JsonObject { ["prompt_id"] = data.QueueAIJob(await Read(room), form["outputFilenamePrefix"]) });
        });

        // Render API: the style pictures of data/styles.json ({style: {file: colour}}), fileUrl = "<style>/<room type>/<file>"
        var r = app.MapGroup($"/{RenderHost}/API");
        r.MapGet("/GetStyleImageList/{style}/{room}", (string style, string room) => data.Json("styles")[style] is JsonObject images
            ? Json(new JsonArray(images.Select(i => (JsonNode)new JsonObject { ["fileUrl"] = $"{style}/{room}/{i.Key}", ["fileName"] = i.Key }).ToArray()))
            : Results.NotFound());
        IResult StylePicture(string path, int size)
        {
            var p = path.Split('/');
            string color = p.Length == 3 ? data.Json("styles")[p[0]]?[p[2]]?.ToString() : null;
            return color == null ? Results.NotFound() : Results.Bytes(data.Png(color, size), "image/png");
        }
        r.MapGet("/GetStyleImageThumbnail/{**path}", (string path) => StylePicture(path, 16));
        r.MapGet("/GetStyleImage/{**path}", (string path) => StylePicture(path, 64));
        // {"Image": data URL, ...}: the picture (null if none)
        static byte[] Picture(JsonNode body) => body?["Image"]?.ToString() is string s && s.Contains(',') ? Convert.FromBase64String(s[(s.IndexOf(',') + 1)..]) : null;
        static string DataUrl(byte[] png) => "data:image/png;base64," + Convert.ToBase64String(png);
        // the masks of the room and style pictures, made before a render (the app ignores the reply)
        foreach (var mask in new[] { "/GetMask", "/GetStyleMask" })
            r.MapPost(mask, async (HttpRequest req) => Picture(await ServerData.ReadBody(req)) == null ? Results.BadRequest() : Json(new JsonObject { ["success"] = true }));
        // {TaskId, Image, ...}: answers when the render is done {outputedImage}; meanwhile GetProcess tells its progress
        r.MapPost("/GetAI", async (HttpRequest req) =>
        {
            var body = await ServerData.ReadBody(req);
            var image = Picture(body);
            if (image == null) return Json(new JsonObject { ["message"] = "No image" }, 400);
            var png = ServerData.Render(image);
            data.RenderTasks[body["TaskId"]?.ToString() ?? ""] = (DateTime.UtcNow + ServerData.AIJobTime, png);
            await Task.Delay(ServerData.AIJobTime);
            return data.AIServerOn ? Json(new JsonObject { ["outputedImage"] = DataUrl(png) }) : Off();
        });
        r.MapPost("/GetProcess", async (HttpRequest req) =>
        {
            string task = (await ServerData.ReadBody(req))?["TaskId"]?.ToString() ?? "";
            if (!data.AIServerOn) return Json(new JsonObject { ["isServerOn"] = false, ["progress"] = 0 });
            if (!data.RenderTasks.TryGetValue(task, out var t)) return Json(new JsonObject { ["isServerOn"] = true, ["progress"] = 0 });
            double progress = Math.Clamp(1 - (t.Done - DateTime.UtcNow) / ServerData.AIJobTime, 0, 1);
            return Json(new JsonObject { ["isServerOn"] = true, ["progress"] = progress, ["outputedImage"] = DataUrl(t.Png) });
        });
        r.MapPost("/GetUpScale", async (HttpRequest req) => Picture(await ServerData.ReadBody(req)) is byte[] image
            ? Json(new JsonObject { ["outputedImage"] = DataUrl(ServerData.Render(image, 2)) })
            : Json(new JsonObject { ["message"] = "No image" }, 400));

        // Account API: the account's uploaded media; GET ?fileType&page&pageSize -> {results}, POST {fileName, fileType, mimeType, fileContent}
        var media = app.MapGroup($"/{AccountService.Host}/Stage/media");
        media.MapGet("", (HttpRequest req) => data.Bearer(req) is { } u
            ? Json(new JsonObject { ["results"] = data.Media.GetOrAdd(u.Id, _ => new JsonArray()).DeepClone() })
            : Json(new JsonObject { ["message"] = "Unauthorized" }, 401));
        media.MapPost("", async (HttpRequest req) =>
        {
            var u = data.Bearer(req);
            var b = await ServerData.ReadBody(req);
            if (u == null) return Json(new JsonObject { ["message"] = "Unauthorized" }, 401);
            if (b?["fileName"] == null || b["fileContent"] == null) return Json(new JsonObject { ["message"] = "fileName and fileContent needed" }, 400);
            var item = new JsonObject { ["id"] = Guid.NewGuid().ToString("N"), ["fileName"] = b["fileName"]?.ToString(), ["fileType"] = b["fileType"]?.ToString(), ["mimeType"] = b["mimeType"]?.ToString() };
            var list = data.Media.GetOrAdd(u.Id, _ => new JsonArray());
            lock (list) list.Add(item);
            return Json(item.DeepClone());
        });
    }
}
