// Stand-in for the NativeGallery plugin (class NativeGallery): the device's gallery is the input script's `pick FILE` and a Gallery folder under persistentDataPath.
using System;
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public delegate void MediaPickCallback(string path);
    public delegate void MediaSaveCallback(bool success, string path);

    /// <summary>
    /// Opens the "gallery": the pick is taken now from the input script (DevicePicker, `pick FILE`) and the
    /// callback answers on the next frame with that file's path, or with null (cancelled) when none was queued.
    /// </summary>
    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        string path = DevicePicker.TakePick();
        Engine.RunNextFrame(() => callback?.Invoke(path));
        return Permission.Granted;
    }

    /// <summary>Decodes the image file (PNG/JPG) into a readable Texture2D, scaled down to fit maxSize when given; null if it cannot be read.</summary>
    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false)
        => NativeMediaFiles.LoadImage(imagePath, maxSize);

    /// <summary>
    /// Saves the bytes as a file in Gallery/&lt;album&gt;/ under Application.persistentDataPath (a free name is
    /// chosen when the file exists, as a gallery keeps every picture), then calls back at once with the result and path.
    /// </summary>
    public static Permission SaveImageToGallery(byte[] mediaBytes, string album, string filename, MediaSaveCallback callback = null)
    {
        string path = null;
        bool success = false;
        try
        {
            if (mediaBytes == null || mediaBytes.Length == 0) throw new ArgumentException("no image bytes to save");
            var folder = Path.Combine(Application.persistentDataPath, "Gallery", album ?? "");
            Directory.CreateDirectory(folder);
            path = FreePath(folder, string.IsNullOrEmpty(filename) ? "image.png" : filename);
            File.WriteAllBytes(path, mediaBytes);
            success = true;
        }
        catch (Exception ex)
        {
            Debug.LogError("NativeGallery: saving the image failed: " + ex.Message);
            path = null;
        }
        callback?.Invoke(success, path);
        return Permission.Granted;
    }

    static string FreePath(string folder, string filename)
    {
        var path = Path.Combine(folder, filename);
        var name = Path.GetFileNameWithoutExtension(filename);
        var ext = Path.GetExtension(filename);
        for (int n = 1; File.Exists(path); n++) path = Path.Combine(folder, $"{name} {n}{ext}");
        return path;
    }
}
