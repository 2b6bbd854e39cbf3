/*
 * Lets the user paint on a UI Image with the mouse or a finger and export the result as a PNG.
 * SetImage copies a given texture into a private editable Texture2D and shows that copy on the
 * Image as a new sprite. Pointer down and drag events then go through TryPaint, which maps the
 * screen point to a texture pixel, and then to PaintBrush, which stamps a filled circle of
 * brushColor there. GetBackEditedTexture or SaveToFile encode the current pixels. SetImage must
 * run before any pointer event, because painting reads the image and texture that it sets.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class UIDrawer : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    [Header("Drawing Settings")]
    public Color brushColor = Color.black;
    public int brushRadius = 30; // 筆刷大小(像素)

    [Header("Save Settings")]
    public string fileName = "MyDrawing.png";

    private Image uiImage;
    private Texture2D editableTexture; // 我們可以修改的圖片副本
    private Sprite originalSprite;

    void Start()
    {
        
    }

    //圖片整理
    public void SetImage(Texture2D editaTexture) 
    {
        uiImage = GetComponent<Image>();
        originalSprite = uiImage.sprite;

        // The copy keeps the source's size and format but has no mipmaps, so painting never
        // changes the source texture. GetPixels needs the source to be a readable texture.
        editableTexture = new Texture2D(editaTexture.width, editaTexture.height, editaTexture.format, false);
        editableTexture.SetPixels(editaTexture.GetPixels());
        editableTexture.Apply();

        // 重新用 Texture2D 建立一個 Sprite 以套用在 Image 上
        Sprite newSprite = Sprite.Create(
            editableTexture,
            new Rect(0, 0, editaTexture.width, editaTexture.height),
            new Vector2(0.5f, 0.5f)
        );
        uiImage.sprite = newSprite;
    }
    // 當滑鼠/手指「按下」時觸發
    public void OnPointerDown(PointerEventData eventData)
    {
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
            // Example: for a rect 200 wide whose x is -100, a local x of 50 gives (50 + 100) / 200
            // = 0.75. On a texture 512 pixels wide that becomes pixel 384.
            float y = (localPoint.y - rect.y) / rect.height;

            // 4. 將比例乘上貼圖的實際大小，得到貼圖上的「像素座標(Pixel Coordinates)」
            int pixelX = Mathf.FloorToInt(x * editableTexture.width);
            int pixelY = Mathf.FloorToInt(y * editableTexture.height);

            // 5. 確認座標沒有超出圖片範圍，若在範圍內才執行繪圖
            if (pixelX >= 0 && pixelX < editableTexture.width && pixelY >= 0 && pixelY < editableTexture.height)
            {
                PaintBrush(pixelX, pixelY);
            }
        }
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
                    // With brushRadius 30 the loops test a 61 by 61 square of offsets and keep
                    // those where x² + y² ≤ 900, which paints a disc 61 pixels across. Pixels that
                    // fall past the texture edges are skipped, not wrapped.
                    int targetX = centerX + x;
                    int targetY = centerY + y;

                    // 再次確認邊界，避免塗到圖片外面
                    if (targetX >= 0 && targetX < editableTexture.width && targetY >= 0 && targetY < editableTexture.height)
                    {
                        // 設定像素顏色
                        editableTexture.SetPixel(targetX, targetY, brushColor);
                    }
                }
            }
        }

        // 呼叫 Apply() 將修改後的像素套用回 GPU
        editableTexture.Apply();
    }
    public byte[] GetBackEditedTexture() 
    {
        // Encodes the painted copy as it was last applied. Every stamp ends with Apply, so the PNG
        // includes every stroke.
        return editableTexture.EncodeToPNG();
    }
    /// <summary>
    /// Writes the PNG to Application.dataPath combined with fileName, replacing any file with that
    /// name.
    /// </summary>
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
