/*
 * Paints on a UI Image with a brush and an eraser, where the eraser restores the pixels of the
 * texture passed to SetImage. Pixels live in a CPU array, editablePixels, next to an untouched
 * copy in originalPixels. Pointer input flows through TryPaint to PaintLineTo, which stamps discs
 * along the segment from the previous point. PaintBrush records the changed area through
 * MarkDirty, and ApplyDirtyPixels uploads only that rectangle to the texture, once per pointer
 * event. OnPointerDown starts a new stroke, and SetImage must be called before input is handled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class UIDrawer2 : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    [Header("Drawing Settings")]
    public Color brushColor = Color.black;
    public int brushRadius = 30; 

    [Header("Save Settings")]
    public string fileName = "MyDrawing.png";

    private Image uiImage;
    private Texture2D editableTexture; 
    /// <summary>
    /// CPU-side pixels in row-major order, indexed as y * width + x. They are the working copy and
    /// reach the texture only through ApplyDirtyPixels.
    /// </summary>
    private Color32[] editablePixels;
    /// <summary>
    /// The source pixels, never modified. The eraser copies from this array to restore a spot.
    /// </summary>
    private Color32[] originalPixels;
    private Sprite originalSprite;
    /// <summary>
    /// The last pixel stamped in the current stroke. The flag below is false at the start of each
    /// stroke, so the first point is not joined to the previous stroke.
    /// </summary>
    private Vector2Int lastPixelPosition;
    private bool hasLastPixelPosition;
    /// <summary>
    /// Inclusive bounding box of the pixels changed since the last upload. These four values only
    /// mean something while hasDirtyPixels is true.
    /// </summary>
    private int dirtyMinX;
    private int dirtyMinY;
    private int dirtyMaxX;
    private int dirtyMaxY;
    private bool hasDirtyPixels;
    public bool isEraser = false;
    //圖片整理
    public void SetImage(Texture2D editaTexture)
    {
        uiImage = GetComponent<Image>();
        originalSprite = uiImage.sprite;

        originalPixels = editaTexture.GetPixels32();
        editablePixels = new Color32[originalPixels.Length];
        originalPixels.CopyTo(editablePixels, 0);

        // The format is forced to RGBA32 so that SetPixels32 and the Color32 arrays line up
        // whatever the source format is.
        editableTexture = new Texture2D(editaTexture.width, editaTexture.height, TextureFormat.RGBA32, false);
        editableTexture.SetPixels32(editablePixels);
        editableTexture.Apply(false);

        // 重新用 Texture2D 建立一個 Sprite 以套用在 Image 上
        Sprite newSprite = Sprite.Create(
            editableTexture,
            new Rect(0, 0, editaTexture.width, editaTexture.height),
            new Vector2(0.5f, 0.5f)
        );
        uiImage.sprite = newSprite;
    }

    public void SetDrawMode()
    {
        isEraser = false;   
    }

    public void SetEraserMode()
    {
        isEraser = true;
    }

    /// <summary>
    /// The value is stored as given. A radius of 0 paints only the centre pixel, and a negative
    /// radius leaves the loops in PaintBrush with nothing to do.
    /// </summary>
    public void SetBrushRadius(int value)
    {
        brushRadius = value;
    }

    public void SetEraserMode(bool enabled)
    {
        isEraser = enabled;
    }

    // 當滑鼠/手指「按下」時觸發
    public void OnPointerDown(PointerEventData eventData)
    {
        // Forgetting the last point makes the press paint a single disc instead of a line from
        // where the previous stroke ended.
        hasLastPixelPosition = false;
        TryPaint(eventData);
    }

    // 當滑鼠/手指「拖曳」時觸發
    public void OnDrag(PointerEventData eventData)
    {
        TryPaint(eventData);
    }

    /// <summary>
    /// 核心繪圖邏輯：將螢幕座標轉換為圖片座標並塗色
    /// </summary>
    private void TryPaint(PointerEventData eventData)
    {
        // Pointer events that arrive before SetImage are ignored.
        if (uiImage == null || editableTexture == null || editablePixels == null || originalPixels == null)
        {
            return;
        }

        // 1. 將螢幕座標轉換為 UI 在 Canvas 上的 Local Point
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            uiImage.rectTransform,
            eventData.position,
            eventData.pressEventCamera,
            out Vector2 localPoint))
        {
            // 2. 取得矩形邊界 (RectTransform 的長寬)
            Rect rect = uiImage.rectTransform.rect;

            // 3. 將 Local Point 從 (-width/2 ~ width/2) 轉換為 (0.0 ~ 1.0) 的比例
            // 這樣我們就能算出滑鼠點在圖片上的百分比位置
            float x = (localPoint.x - rect.x) / rect.width;
            float y = (localPoint.y - rect.y) / rect.height;

            // 4. 將比例乘上貼圖的實際大小，得到貼圖上的「像素座標(Pixel Coordinates)」
            int pixelX = Mathf.FloorToInt(x * editableTexture.width);
            int pixelY = Mathf.FloorToInt(y * editableTexture.height);

            // 5. 確認座標沒有超出圖片範圍，若在範圍內才執行繪圖
            if (pixelX >= 0 && pixelX < editableTexture.width && pixelY >= 0 && pixelY < editableTexture.height)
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

        // Stamps are spaced about half a brush radius apart. Example: from (100,100) to (160,180)
        // the distance is 100, and with brushRadius 30 the spacing is 15, so maxSteps = 100 / 15 =
        // 6 stamps at t = 1/6 to 1. A radius below 2 gives a divisor of 1, so a stamp lands on
        // every pixel step. A zero distance still gives one stamp at the current point.
        float distance = Vector2Int.Distance(lastPixelPosition, currentPixelPosition);
        int steps = Mathf.CeilToInt(distance);
        int maxSteps = Mathf.Max(1, steps / Mathf.Max(1, brushRadius / 2));

        // The loop starts at 1 because the previous point was already stamped by the earlier
        // event.
        for (int i = 1; i <= maxSteps; i++)
        {
            float t = (float)i / maxSteps;
            int interpolatedX = Mathf.RoundToInt(Mathf.Lerp(lastPixelPosition.x, currentPixelPosition.x, t));
            int interpolatedY = Mathf.RoundToInt(Mathf.Lerp(lastPixelPosition.y, currentPixelPosition.y, t));
            PaintBrush(interpolatedX, interpolatedY);
        }

        // When a drag leaves the image, TryPaint skips those events, so the next point inside is
        // joined by a straight line to the last point that was inside.
        lastPixelPosition = currentPixelPosition;
        ApplyDirtyPixels();
    }

    /// <summary>
    /// 依照筆刷大小將像素塗成指定顏色
    /// </summary>
    private void PaintBrush(int centerX, int centerY)
    {
        // 利用兩個雙重迴圈來塗出一個正方形的筆刷區域
        for (int x = -brushRadius; x <= brushRadius; x++)
        {
            for (int y = -brushRadius; y <= brushRadius; y++)
            {
                // 簡單的圓形檢查：只塗抹距離中心點 brushRadius 以內的像素
                if ((x * x + y * y) <= (brushRadius * brushRadius))
                {
                    int targetX = centerX + x;
                    int targetY = centerY + y;

                    // 再次確認邊界，避免塗到圖片外面
                    if (targetX >= 0 && targetX < editableTexture.width && targetY >= 0 && targetY < editableTexture.height)
                    {
                        int index = targetY * editableTexture.width + targetX;
                        // Erasing copies the same index from originalPixels. Painting writes
                        // brushColor converted to Color32, fully replacing the old pixel whatever
                        // its alpha.
                        editablePixels[index] = isEraser ? originalPixels[index] : (Color32)brushColor;
                        MarkDirty(targetX, targetY);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Grows the box to include (x, y). The first call after an upload seeds the box with that
    /// single pixel.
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

        // Example: a box from x 10 to 12 and y 20 to 21 is a 3 by 2 block. Row 0 starts copying at
        // index 20 * textureWidth + 10 of editablePixels.
        int width = dirtyMaxX - dirtyMinX + 1;
        int height = dirtyMaxY - dirtyMinY + 1;
        Color32[] updatedPixels = new Color32[width * height];

        for (int row = 0; row < height; row++)
        {
            int sourceIndex = (dirtyMinY + row) * editableTexture.width + dirtyMinX;
            int targetIndex = row * width;

            for (int col = 0; col < width; col++)
            {
                updatedPixels[targetIndex + col] = editablePixels[sourceIndex + col];
            }
        }

        editableTexture.SetPixels32(dirtyMinX, dirtyMinY, width, height, updatedPixels);
        // Apply(false) sends the block to the GPU without rebuilding mipmaps. Clearing the flag
        // makes the next event start a fresh box.
        editableTexture.Apply(false);
        hasDirtyPixels = false;
    }

    public byte[] GetBackEditedTexture()
    {
        // The texture matches editablePixels here, because every paint call ends with an upload.
        return editableTexture.EncodeToPNG();
    }
    public void SaveToFile()
    {
        // 將畫好的 Texture2D 編碼為 PNG 格式的 Byte 陣列
        byte[] pngBytes = editableTexture.EncodeToPNG();

        // 組合完整的保存路徑 (存到 Application.dataPath 目錄下)
        string path = System.IO.Path.Combine(Application.dataPath, fileName);

        // 寫入檔案
        System.IO.File.WriteAllBytes(path, pngBytes);
        Debug.Log("File successfully saved to: " + path);
    }
}
