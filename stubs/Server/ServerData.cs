// Stand-in server: the data files of stubs/Server/data/ and the in-memory state shared by the services.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using StbImageWriteSharp;

public partial class ServerData
{
    public string Dir { get; }
    readonly Dictionary<string, JsonNode> files = new();
    readonly ConcurrentDictionary<string, byte[]> pngs = new();

    // Every request answered, as "METHOD /host/path".
    public readonly ConcurrentQueue<string> Requests = new();

    // Layout service: bearer token -> expiry (UTC).
    public readonly ConcurrentDictionary<string, DateTime> LayoutTokens = new();

    public ServerData(string dir)
    {
        Dir = dir;
        foreach (var file in Directory.GetFiles(dir, "*.json"))
            files[Path.GetFileNameWithoutExtension(file)] = JsonNode.Parse(File.ReadAllText(file));
    }

    // A fresh copy of data/<name>.json (callers may change it freely).
    public JsonNode Json(string name) => files[name].DeepClone();

    // A small solid-colour PNG ("#rrggbb"), made once per colour and size.
    public byte[] Png(string hexColor, int size = 16) => pngs.GetOrAdd(hexColor + "/" + size, _ =>
    {
        var hex = hexColor.TrimStart('#');
        byte r = Convert.ToByte(hex.Substring(0, 2), 16), g = Convert.ToByte(hex.Substring(2, 2), 16), b = Convert.ToByte(hex.Substring(4, 2), 16);
        var pixels = new byte[size * size * 4];
        for (int i = 0; i < pixels.Length; i += 4) { pixels[i] = r; pixels[i + 1] = g; pixels[i + 2] = b; pixels[i + 3] = 255; }
        using var ms = new MemoryStream();
        new ImageWriter().WritePng(pixels, size, size, ColorComponents.RedGreenBlueAlpha, ms);
        return ms.ToArray();
    });

    static readonly System.Text.Json.JsonSerializerOptions JsonOut =
        new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static IResult JsonReply(JsonNode node, int status = 200) =>
        Results.Content(node.ToJsonString(JsonOut), "application/json", null, status);

    public static async Task<JsonNode> ReadBody(HttpRequest req)
    {
        try { return JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync()); }
        catch (System.Text.Json.JsonException) { return null; }
    }
}
