// Stand-in server: the state of the AI servers (pictures and jobs of the ComfyUI job hosts, render tasks, the on/off switch) and the
// renderer stand-in: a job's picture is computed from the uploaded one (colours inverted, scaled as the workflow asks).
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using StbImageSharp;
using StbImageWriteSharp;

public partial class ServerData
{
    // Test only: false while the AI server is down for maintenance (the render API says so, the job hosts answer 503).
    public volatile bool AIServerOn = true;
    // ComfyUI pictures by "input/<subfolder>/<name>" (uploads) and "output/<subfolder>/<name>" (results): one store behind the hosts' names.
    public readonly ConcurrentDictionary<string, byte[]> AIFiles = new();
    // ComfyUI jobs by prompt id: when the job is done and its output's subfolder and file name.
    public readonly ConcurrentDictionary<string, (DateTime Done, string Subfolder, string File)> AIJobs = new();
    // Render API tasks by TaskId: when the task is done and its picture.
    public readonly ConcurrentDictionary<string, (DateTime Done, byte[] Png)> RenderTasks = new();
    // The account API's media (/media) of each account id.
    public readonly ConcurrentDictionary<string, JsonArray> Media = new();
    public static readonly TimeSpan AIJobTime = TimeSpan.FromSeconds(1.5);

    // Queues a job that makes the picture computed from `input` as "<prefix>_0000n_.png" in the prefix's folder; returns its prompt id.
    public string QueueAIJob(byte[] input, string prefix, double scale = 1)
    {
        int cut = prefix.LastIndexOf('/');
        string sub = cut < 0 ? "" : prefix[..cut], name = prefix[(cut + 1)..];
        string file = $"{name}_{AIFiles.Keys.Count(k => k.StartsWith($"output/{sub}/{name}_")) + 1:D5}_.png", id = Guid.NewGuid().ToString();
        AIFiles[$"output/{sub}/{file}"] = Render(input, scale);
        AIJobs[id] = (DateTime.UtcNow + AIJobTime, sub, file);
        return id;
    }

    // The renderer stand-in: the PNG/JPG with its colours inverted, resized by `scale` (nearest pixel), as a PNG.
    public static byte[] Render(byte[] image, double scale = 1)
    {
        var src = ImageResult.FromMemory(image, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
        int w = Math.Max(1, (int)(src.Width * scale)), h = Math.Max(1, (int)(src.Height * scale));
        var px = new byte[w * h * 4];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
            {
                int s = ((int)(y / scale) * src.Width + (int)(x / scale)) * 4, d = (y * w + x) * 4;
                for (int c = 0; c < 3; c++) px[d + c] = (byte)(255 - src.Data[s + c]);
                px[d + 3] = src.Data[s + 3];
            }
        using var ms = new MemoryStream();
        new ImageWriter().WritePng(px, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
        return ms.ToArray();
    }
}
