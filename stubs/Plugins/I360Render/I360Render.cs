// Stand-in for the 360 screenshot plugin (I360Render): the renderer is a stand-in, so the panorama is a blank mid-grey image, encoded for real.
using UnityEngine;

public static class I360Render
{
    /// <summary>An equirectangular panorama of width × width/2 pixels, encoded as JPEG or PNG; blank mid-grey here.</summary>
    public static byte[] Capture(int width = 1024, bool encodeAsJPEG = true, Camera renderCam = null, bool faceCameraDirection = true)
    {
        width = Mathf.Max(2, width);
        int height = Mathf.Max(1, width / 2);
        var texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        var pixels = new Color32[width * height];
        var grey = new Color32(128, 128, 128, 255);
        for (int i = 0; i < pixels.Length; i++) pixels[i] = grey;
        texture.SetPixels32(pixels);
        texture.Apply();
        var bytes = encodeAsJPEG ? texture.EncodeToJPG() : texture.EncodeToPNG();
        Object.Destroy(texture);
        return bytes;
    }
}
