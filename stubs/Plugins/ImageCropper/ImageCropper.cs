// Stand-in for the ImageCropper plugin (class ImageCropper): the user accepts the initial selection at once, so the crop answers immediately.
using System;
using UnityEngine;

/// <summary>
/// The crop screen. Show answers at once, as if the user pressed Crop on the initial selection: the selection is
/// the image less the settings' initial paddings (fractions of its size), copied into a new Texture2D and sized
/// by the resize policy. A texture that is not a Texture2D cannot be read, and the crop answers false.
/// </summary>
public class ImageCropper : MonoBehaviour
{
    public delegate void ImageCropResult(bool result, Texture originalImage, Texture2D croppedImage);
    public delegate void ImageResizePolicy(ref int width, ref int height);

    [Flags]
    public enum Button { None = 0, Cancel = 1, Crop = 2, Rotate = 4 }

    public class Settings
    {
        public bool markTextureNonReadable = true;
        public Button visibleButtons = Button.Cancel | Button.Crop;
        public float selectionInitialPaddingLeft;
        public float selectionInitialPaddingTop;
        public float selectionInitialPaddingRight;
        public float selectionInitialPaddingBottom;
    }

    static ImageCropper _instance;

    public static ImageCropper Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("ImageCropper");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<ImageCropper>();
            }
            return _instance;
        }
    }

    public bool IsOpen { get; private set; }

    public void Show(Texture image, ImageCropResult onCrop, Settings settings = null, ImageResizePolicy croppedImageResizePolicy = null)
    {
        settings ??= new Settings();
        IsOpen = true;
        Texture2D cropped = image is Texture2D source ? Crop(source, settings, croppedImageResizePolicy) : null;
        IsOpen = false;
        onCrop?.Invoke(cropped != null, image, cropped);
    }

    static Texture2D Crop(Texture2D source, Settings s, ImageResizePolicy policy)
    {
        int w = source.width, h = source.height;
        int x0 = Mathf.Clamp(Mathf.RoundToInt(w * s.selectionInitialPaddingLeft), 0, w - 1);
        int x1 = Mathf.Clamp(w - Mathf.RoundToInt(w * s.selectionInitialPaddingRight), x0 + 1, w);
        int y0 = Mathf.Clamp(Mathf.RoundToInt(h * s.selectionInitialPaddingBottom), 0, h - 1);
        int y1 = Mathf.Clamp(h - Mathf.RoundToInt(h * s.selectionInitialPaddingTop), y0 + 1, h);
        int cw = x1 - x0, ch = y1 - y0;
        var pixels = source.GetPixels(x0, y0, cw, ch);

        int tw = cw, th = ch;
        policy?.Invoke(ref tw, ref th);
        tw = Math.Max(1, tw); th = Math.Max(1, th);
        if (tw != cw || th != ch)
        {
            var scaled = new Color[tw * th];
            for (int y = 0; y < th; y++)
                for (int x = 0; x < tw; x++)
                    scaled[y * tw + x] = pixels[Math.Min(ch - 1, y * ch / th) * cw + Math.Min(cw - 1, x * cw / tw)];
            pixels = scaled;
        }
        var result = new Texture2D(tw, th) { name = source.name + " (cropped)" };
        result.SetPixels(pixels);
        result.Apply();
        return result;
    }
}
