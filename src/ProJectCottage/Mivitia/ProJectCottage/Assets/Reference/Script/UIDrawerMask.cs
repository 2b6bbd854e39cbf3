/*
 * Lets the user shade areas on a separate transparent layer over a base picture, then read the
 * picture back composited, masked, or as the layer alone. SetImage copies the source into
 * baseTexture and basePixels and shows it on this Image. It also builds a drawingTexture of the
 * same size, shown through a child Image named DrawingLayer at 70% opacity. Pointer events pass
 * through TryPaint, PaintLineTo and PaintBrush, where each stamp alpha-blends brushColor into
 * drawingPixels, or clears it in eraser mode, and ApplyDirtyPixels uploads the changed rectangle.
 * The Get methods combine basePixels and drawingPixels index by index into new textures, and
 * painting never alters basePixels.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class UIDrawerMask : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    [Header("Drawing Settings")]
    public Color brushColor = new Color(0f, 0f, 0f, 0.35f);
    public int brushRadius = 17;

    [Header("Save Settings")]
    public string fileName = "MyDrawing.png";

    private Image baseImage;
    private Image drawingImage;
    private Texture2D baseTexture;
    private Texture2D drawingTexture;
    private Color32[] basePixels;
    private Color32[] drawingPixels;
    private Vector2Int lastPixelPosition;
    private bool hasLastPixelPosition;
    private int dirtyMinX;
    private int dirtyMinY;
    private int dirtyMaxX;
    private int dirtyMaxY;
    private bool hasDirtyPixels;

    public bool isEraser = false;

    public void SetImage(Texture2D sourceTexture)
    {
        baseImage = GetComponent<Image>();

        baseTexture = new Texture2D(sourceTexture.width, sourceTexture.height, TextureFormat.RGBA32, false);
        baseTexture.SetPixels32(sourceTexture.GetPixels32());
        baseTexture.Apply(false);
        // Read back after the RGBA32 copy so that basePixels has the same layout and length as
        // drawingPixels, which the Get methods index together.
        basePixels = baseTexture.GetPixels32();

        Sprite newBaseSprite = Sprite.Create(
            baseTexture,
            new Rect(0, 0, baseTexture.width, baseTexture.height),
            new Vector2(0.5f, 0.5f));
        baseImage.sprite = newBaseSprite;

        // A new Color32 array holds (0,0,0,0) in every slot, so the layer stays fully transparent
        // until painted.
        drawingPixels = new Color32[sourceTexture.width * sourceTexture.height];
        drawingTexture = new Texture2D(sourceTexture.width, sourceTexture.height, TextureFormat.RGBA32, false);
        drawingTexture.SetPixels32(drawingPixels);
        drawingTexture.Apply(false);

        CreateOrUpdateDrawingImage();
    }

    public void SetDrawMode()
    {
        isEraser = false;
    }

    public void SetEraserMode()
    {
        isEraser = true;
    }

    public void SetEraserMode(bool enabled)
    {
        isEraser = enabled;
    }

    public void SetBrushRadius(int value)
    {
        // Clamped to at least 1, so a stamp always covers the centre pixel and its four
        // neighbours.
        brushRadius = Mathf.Max(1, value);
    }

    public void ClearDrawingLayer()
    {
        if (drawingTexture == null || drawingPixels == null)
        {
            return;
        }

        for (int i = 0; i < drawingPixels.Length; i++)
        {
            drawingPixels[i] = new Color32(0, 0, 0, 0);
        }

        // Uploads the whole layer because every pixel changed. The base picture is left as it was.
        drawingTexture.SetPixels32(drawingPixels);
        drawingTexture.Apply(false);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        hasLastPixelPosition = false;
        TryPaint(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        TryPaint(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Releasing the pointer also ends the stroke, so the next press never joins the previous
        // one.
        hasLastPixelPosition = false;
    }

    private void CreateOrUpdateDrawingImage()
    {
        // An existing child named DrawingLayer is reused, so calling SetImage again refreshes the
        // same overlay instead of adding another. Such a child must already carry a RectTransform
        // and an Image.
        Transform drawingLayer = transform.Find("DrawingLayer");
        if (drawingLayer == null)
        {
            GameObject layerObject = new GameObject("DrawingLayer", typeof(RectTransform), typeof(CanvasRenderer), typeof(Image));
            layerObject.transform.SetParent(transform, false);
            drawingLayer = layerObject.transform;
        }

        RectTransform drawingRect = drawingLayer.GetComponent<RectTransform>();
        // Anchors from 0 to 1 with zero offsets stretch the layer over this Image's whole
        // rectangle.
        drawingRect.anchorMin = Vector2.zero;
        drawingRect.anchorMax = Vector2.one;
        drawingRect.offsetMin = Vector2.zero;
        drawingRect.offsetMax = Vector2.zero;
        drawingRect.localScale = Vector3.one;

        // Ensure drawing layer fills the base image area even if reference image has different pixel size.
        drawingImage = drawingLayer.GetComponent<Image>();
        drawingImage.sprite = Sprite.Create(
            drawingTexture,
            new Rect(0, 0, drawingTexture.width, drawingTexture.height),
            new Vector2(0.5f, 0.5f));
        Color layerColor = Color.white;
        layerColor.a = 0.7f; // 70% opacity
        // The tint only affects what is shown on screen. GetCompositedTexture blends drawingPixels
        // using their own alpha without the 0.7 factor, so exported shading looks stronger than it
        // does on screen.
        drawingImage.color = layerColor;
        // The overlay ignores raycasts so that presses reach this Image's handlers. Copying
        // preserveAspect keeps the layer fitted the same way as the base.
        drawingImage.raycastTarget = false;
        drawingImage.preserveAspect = baseImage.preserveAspect;
    }

    private void TryPaint(PointerEventData eventData)
    {
        // Input that arrives before SetImage is ignored.
        if (baseImage == null || drawingTexture == null || drawingPixels == null)
        {
            return;
        }

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            baseImage.rectTransform,
            eventData.position,
            eventData.pressEventCamera,
            out Vector2 localPoint))
        {
            // The pointer is mapped through the base Image's rectangle. The overlay covers the
            // same rectangle and has the same pixel size, so both share one pixel grid.
            Rect rect = baseImage.rectTransform.rect;

            float x = (localPoint.x - rect.x) / rect.width;
            float y = (localPoint.y - rect.y) / rect.height;

            int pixelX = Mathf.FloorToInt(x * drawingTexture.width);
            int pixelY = Mathf.FloorToInt(y * drawingTexture.height);

            if (pixelX >= 0 && pixelX < drawingTexture.width && pixelY >= 0 && pixelY < drawingTexture.height)
            {
                PaintLineTo(pixelX, pixelY);
            }
        }
    }

    private void PaintLineTo(int pixelX, int pixelY)
    {
        Vector2Int currentPixelPosition = new Vector2Int(pixelX, pixelY);

        if (!hasLastPixelPosition)
        {
            PaintBrush(pixelX, pixelY);
            hasLastPixelPosition = true;
            lastPixelPosition = currentPixelPosition;
            ApplyDirtyPixels();
            return;
        }

        float distance = Vector2Int.Distance(lastPixelPosition, currentPixelPosition);
        int steps = Mathf.CeilToInt(distance);
        // With the default radius 17 the spacing is 17 / 2 = 8, so a 100-pixel move gives 100 / 8
        // = 12 stamps.
        int maxSteps = Mathf.Max(1, steps / Mathf.Max(1, brushRadius / 2));

        for (int i = 1; i <= maxSteps; i++)
        {
            float t = (float)i / maxSteps;
            int interpolatedX = Mathf.RoundToInt(Mathf.Lerp(lastPixelPosition.x, currentPixelPosition.x, t));
            int interpolatedY = Mathf.RoundToInt(Mathf.Lerp(lastPixelPosition.y, currentPixelPosition.y, t));
            PaintBrush(interpolatedX, interpolatedY);
        }

        lastPixelPosition = currentPixelPosition;
        ApplyDirtyPixels();
    }

    private void PaintBrush(int centerX, int centerY)
    {
        int radiusSquared = brushRadius * brushRadius;
        // Converted once per stamp. The default alpha of 0.35 becomes 89 out of 255.
        Color32 sourceMaskColor = brushColor;

        for (int x = -brushRadius; x <= brushRadius; x++)
        {
            for (int y = -brushRadius; y <= brushRadius; y++)
            {
                if ((x * x + y * y) <= radiusSquared)
                {
                    int targetX = centerX + x;
                    int targetY = centerY + y;

                    if (targetX >= 0 && targetX < drawingTexture.width && targetY >= 0 && targetY < drawingTexture.height)
                    {
                        int index = targetY * drawingTexture.width + targetX;
                        // Each stamp blends over what is already there, so wherever stamps
                        // overlap, even within one stroke, the shade gets darker. The eraser sets
                        // pixels to fully transparent.
                        drawingPixels[index] = isEraser
                            ? new Color32(0, 0, 0, 0)
                            : AlphaBlend(sourceMaskColor, drawingPixels[index]);
                        MarkDirty(targetX, targetY); // 標記此像素為 dirty
                    }
                }
            }
        }
    }

    /// <summary>
    /// Source-over compositing on straight (not premultiplied) alpha: outAlpha = srcA + dstA · (1 −
    /// srcA), and each colour channel is the alpha-weighted mix divided by outAlpha. Example: the
    /// default brush (alpha 89/255 ≈ 0.349) over a transparent pixel gives alpha 89. A second stamp
    /// gives 0.349 + 0.349 · 0.651 ≈ 0.576, which is stored as 147.
    /// </summary>
    private Color32 AlphaBlend(Color32 source, Color32 destination)
    {
        float srcAlpha = source.a / 255f;
        float dstAlpha = destination.a / 255f;
        float outAlpha = srcAlpha + dstAlpha * (1f - srcAlpha);

        // When both inputs are transparent, the result is transparent, which also avoids dividing
        // by zero.
        if (outAlpha <= 0f)
        {
            return new Color32(0, 0, 0, 0);
        }

        byte outR = (byte)Mathf.RoundToInt(((source.r / 255f) * srcAlpha + (destination.r / 255f) * dstAlpha * (1f - srcAlpha)) / outAlpha * 255f);
        byte outG = (byte)Mathf.RoundToInt(((source.g / 255f) * srcAlpha + (destination.g / 255f) * dstAlpha * (1f - srcAlpha)) / outAlpha * 255f);
        byte outB = (byte)Mathf.RoundToInt(((source.b / 255f) * srcAlpha + (destination.b / 255f) * dstAlpha * (1f - srcAlpha)) / outAlpha * 255f);
        byte outA = (byte)Mathf.RoundToInt(outAlpha * 255f);

        return new Color32(outR, outG, outB, outA);
    }

    /// <summary>
    /// Expands the inclusive box of changed pixels. The first call after an upload seeds the box
    /// with this pixel.
    /// </summary>
    private void MarkDirty(int x, int y)
    {
        if (!hasDirtyPixels)
        {
            dirtyMinX = x;
            dirtyMinY = y;
            dirtyMaxX = x;
            dirtyMaxY = y;
            hasDirtyPixels = true;
            return;
        }

        dirtyMinX = Mathf.Min(dirtyMinX, x);
        dirtyMinY = Mathf.Min(dirtyMinY, y);
        dirtyMaxX = Mathf.Max(dirtyMaxX, x);
        dirtyMaxY = Mathf.Max(dirtyMaxY, y);
    }

    private void ApplyDirtyPixels()
    {
        if (!hasDirtyPixels)
        {
            return;
        }

        // Copies only the rows of the box out of drawingPixels, so the upload covers the changed
        // rectangle and not the whole layer.
        int width = dirtyMaxX - dirtyMinX + 1;
        int height = dirtyMaxY - dirtyMinY + 1;
        Color32[] updatedPixels = new Color32[width * height];

        for (int row = 0; row < height; row++)
        {
            int sourceIndex = (dirtyMinY + row) * drawingTexture.width + dirtyMinX;
            int targetIndex = row * width;

            for (int col = 0; col < width; col++)
            {
                updatedPixels[targetIndex + col] = drawingPixels[sourceIndex + col];
            }
        }

        drawingTexture.SetPixels32(dirtyMinX, dirtyMinY, width, height, updatedPixels);
        drawingTexture.Apply(false);
        hasDirtyPixels = false;
    }

    public byte[] GetBackEditedTexture()
    {
        // Builds and encodes a new composited Texture2D on every call. That texture is not kept or
        // destroyed here.
        return GetCompositedTexture().EncodeToPNG();
    }

    public byte[] GetDrawingLayerTexture()
    {
        // The layer alone, with transparent pixels wherever nothing is painted.
        return drawingTexture.EncodeToPNG();
    }

    /// <summary>
    /// Returns a new texture that this class does not keep. Cut-out pixels keep their base RGB
    /// values, and only their alpha becomes 0.
    /// </summary>
    public Texture2D GetMaskedTexture()
    {
        Color32[] masked = new Color32[basePixels.Length];
        for (int i = 0; i < masked.Length; i++)
        {
            Color32 sourcePixel = basePixels[i];
            // 任何被筆刷塗繪過的區域都視為要遮罩，提升鏤空判定一致性。
            if (drawingPixels[i].a > 0)
            {
                sourcePixel.a = 0;
            }
            masked[i] = sourcePixel;
        }

        Texture2D maskedTexture = new Texture2D(baseTexture.width, baseTexture.height, TextureFormat.RGBA32, false);
        maskedTexture.SetPixels32(masked);
        maskedTexture.Apply(false);
        return maskedTexture;
    }

    public Texture2D GetCompositedTexture()
    {
        Color32[] composited = new Color32[basePixels.Length];
        for (int i = 0; i < composited.Length; i++)
        {
            // Puts the layer over the base, pixel by pixel, using the layer's own alpha.
            composited[i] = AlphaBlend(drawingPixels[i], basePixels[i]);
        }

        Texture2D compositedTexture = new Texture2D(baseTexture.width, baseTexture.height, TextureFormat.RGBA32, false);
        compositedTexture.SetPixels32(composited);
        compositedTexture.Apply(false);
        return compositedTexture;
    }
    public void SaveToFile()
    {
        // Saves the composited image, not the layer alone, to Application.dataPath combined with
        // fileName, replacing any file with that name.
        byte[] pngBytes = GetBackEditedTexture();
        string path = System.IO.Path.Combine(Application.dataPath, fileName);
        System.IO.File.WriteAllBytes(path, pngBytes);
        Debug.Log("File successfully saved to: " + path);
    }
}
