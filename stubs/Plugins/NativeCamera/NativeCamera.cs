// Stand-in for the NativeCamera plugin (class NativeCamera): the device's camera answers with the input script's `pick FILE`.
using UnityEngine;

public static class NativeCamera
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public delegate void CameraCallback(string path);

    /// <summary>
    /// "Takes a picture": the photo is the file queued by the input script (DevicePicker, `pick FILE`), taken now;
    /// the callback answers on the next frame with its path, or with null (cancelled) when none was queued.
    /// The photo file is handed over as it is (maxSize applies when it is loaded with LoadImageAtPath).
    /// </summary>
    public static Permission TakePicture(CameraCallback callback, int maxSize = -1)
    {
        string path = DevicePicker.TakePick();
        Engine.RunNextFrame(() => callback?.Invoke(path));
        return Permission.Granted;
    }

    /// <summary>Decodes the image file into a readable Texture2D, scaled down to fit maxSize when given; null if it cannot be read.</summary>
    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false)
        => NativeMediaFiles.LoadImage(imagePath, maxSize);
}
