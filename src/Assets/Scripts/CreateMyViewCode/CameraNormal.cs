// Project class missing from the sources, rewritten from its callers (SetCameraSubController.TakeTopViewPhoto, SaveLoader.GetThumbnail, DesignController.GoAINow); Camera360 beside it is the 360° counterpart.
using System;
using UnityEngine;

/// <summary>
/// Takes a still photo with the camera of this object (or of its children).
/// <para>Here nothing is rendered: the photo is a blank Texture2D of the camera's output size
/// (the RoomCamera's Width × Height, else its target texture's size, else the camera's pixel size;
/// at most 1920 × 1080), encoded for real.</para>
/// </summary>
public class CameraNormal : MonoBehaviour
{
    private const int MaxWidth = 1920;
    private const int MaxHeight = 1080;

    public Texture2D ScreenshotTexture;
    public string ImgString;

    /// <summary>
    /// Takes the photo; sets ScreenshotTexture and ImgString and returns the image as base64:
    /// JPG when isJPG is set, otherwise PNG (as the 360° camera encodes when not asked for JPEG).
    /// </summary>
    public string TakeNormalPhoto(bool isJPG)
    {
        Camera cam = GetComponentInChildren<Camera>(true);

        int width;
        int height;
        PhotoSize(cam, out width, out height);

        Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        if (cam != null)
        {
            bool wasEnabled = cam.enabled;
            cam.enabled = true;
            cam.Render();
            cam.enabled = wasEnabled;
        }
        texture.Apply();

        byte[] bytes = isJPG ? texture.EncodeToJPG() : texture.EncodeToPNG();

        ScreenshotTexture = texture;
        ImgString = Convert.ToBase64String(bytes);
        return ImgString;
    }

    private void PhotoSize(Camera cam, out int width, out int height)
    {
        RoomCamera roomCamera;
        if (TryGetComponent(out roomCamera) && roomCamera.Width > 0 && roomCamera.Height > 0)
        {
            width = roomCamera.Width;
            height = roomCamera.Height;
        }
        else if (cam != null && cam.targetTexture != null)
        {
            width = cam.targetTexture.width;
            height = cam.targetTexture.height;
        }
        else if (cam != null)
        {
            width = cam.pixelWidth;
            height = cam.pixelHeight;
        }
        else
        {
            width = Screen.width;
            height = Screen.height;
        }

        width = Mathf.Clamp(width, 1, MaxWidth);
        height = Mathf.Clamp(height, 1, MaxHeight);
    }
}
