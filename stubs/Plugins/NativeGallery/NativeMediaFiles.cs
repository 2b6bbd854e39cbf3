// Stand-in for the image loading shared by the NativeGallery and NativeCamera plugins (LoadImageAtPath).
using System;
using System.IO;
using UnityEngine;

/// <summary>Reads an image file into a Texture2D, as LoadImageAtPath of NativeGallery and NativeCamera does.</summary>
static class NativeMediaFiles
{
    internal static Texture2D LoadImage(string imagePath, int maxSize)
    {
        if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
        {
            Debug.LogWarning("Image doesn't exist at path: " + imagePath);
            return null;
        }
        var texture = new Texture2D(2, 2);
        try
        {
            if (!texture.LoadImage(File.ReadAllBytes(imagePath))) { UnityEngine.Object.DestroyImmediate(texture); return null; }
        }
        catch (Exception ex)
        {
            Debug.LogWarning("Couldn't load image at " + imagePath + ": " + ex.Message);
            return null;
        }
        texture.name = Path.GetFileNameWithoutExtension(imagePath);
        if (maxSize > 0 && Math.Max(texture.width, texture.height) > maxSize) texture = ScaleDown(texture, maxSize);
        // The texture comes back readable, whether it was scaled or not. NativeGallery and
        // NativeCamera's LoadImageAtPath marks the texture non-readable by default, so pixel reads
        // that work here would fail with the plugin.
        return texture;
    }

    /// <summary>Fits the texture into maxSize × maxSize keeping its aspect, averaging the source pixels under each new one.</summary>
    static Texture2D ScaleDown(Texture2D source, int maxSize)
    {
        int w = source.width, h = source.height;
        float scale = (float)maxSize / Math.Max(w, h);
        int nw = Math.Max(1, (int)Math.Round(w * scale)), nh = Math.Max(1, (int)Math.Round(h * scale));
        var src = source.GetPixels();
        var dst = new Color[nw * nh];
        for (int y = 0; y < nh; y++)
        {
            int y0 = y * h / nh, y1 = Math.Max(y0 + 1, (y + 1) * h / nh);
            for (int x = 0; x < nw; x++)
            {
                int x0 = x * w / nw, x1 = Math.Max(x0 + 1, (x + 1) * w / nw);
                float r = 0, g = 0, b = 0, a = 0;
                for (int sy = y0; sy < y1; sy++)
                    for (int sx = x0; sx < x1; sx++) { var c = src[sy * w + sx]; r += c.r; g += c.g; b += c.b; a += c.a; }
                float n = (y1 - y0) * (x1 - x0);
                dst[y * nw + x] = new Color(r / n, g / n, b / n, a / n);
            }
        }
        var result = new Texture2D(nw, nh) { name = source.name };
        result.SetPixels(dst);
        result.Apply();
        UnityEngine.Object.DestroyImmediate(source);
        return result;
    }
}
