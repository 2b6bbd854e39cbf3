// Stand-in for Unity's Texture, Texture2D (real pixels, PNG/JPG through the Stb packages, ReadPixels from RenderTexture.active), ImageConversion and Sprite.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RGBAHalf = 17, RGBAFloat = 20, ETC2_RGBA8 = 47, ASTC_6x6 = 50 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public TextureWrapMode wrapModeU { get; set; }
        public TextureWrapMode wrapModeV { get; set; }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        /// <summary>
        /// Always 1 here, because no mip levels are kept whatever mipChain or mipCount the
        /// constructors get, while Unity counts the texture's real mip levels.
        /// </summary>
        public int mipmapCount => 1;
    }

    /// <summary>A texture with real RGBA pixels, stored bottom row first as in Unity.</summary>
    public class Texture2D : Texture
    {
        Color32[] _pixels;
        int _w, _h;
        public TextureFormat format { get; private set; }
        public bool isReadable => true;
        /// <summary>A blank placeholder texture (art that is not written): 4×4 white.</summary>
        internal Texture2D() : this(4, 4) { Fill(new Color32(255, 255, 255, 255)); }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Allocate(width, height); format = textureFormat; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear) : this(width, height, textureFormat, true) { }

        void Allocate(int w, int h)
        {
            _w = Math.Max(1, w); _h = Math.Max(1, h);
            _pixels = new Color32[_w * _h];
        }
        void Fill(Color32 c) { for (int i = 0; i < _pixels.Length; i++) _pixels[i] = c; }
        public override int width { get => _w; set { } }
        public override int height { get => _h; set { } }
        public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); t.Fill(new Color32(255, 255, 255, 255)); return t; } }
        public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); t.Fill(new Color32(0, 0, 0, 255)); return t; } }

        public bool Reinitialize(int width, int height) { Allocate(width, height); return true; }
        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap) { Allocate(width, height); this.format = format; return true; }
        public bool Resize(int width, int height) => Reinitialize(width, height);
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) => Reinitialize(width, height, format, hasMipMap);

        int Index(int x, int y)
        {
            // Out-of-range coordinates are always clamped to the edge here, while Unity clamps or
            // repeats them according to the texture's wrap mode.
            x = Math.Max(0, Math.Min(_w - 1, x)); y = Math.Max(0, Math.Min(_h - 1, y));
            return y * _w + x;
        }
        public Color GetPixel(int x, int y) => _pixels[Index(x, y)];
        public Color GetPixel(int x, int y, int mipLevel) => GetPixel(x, y);
        /// <summary>
        /// Takes the nearest pixel with no blending of neighbours, unlike Unity, which blends them:
        /// on an 8-wide texture, u = 0.5 gives (int)(0.5 * 7 + 0.5), which is column 4.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * (_w - 1) + 0.5f), (int)(v * (_h - 1) + 0.5f));
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < _w && y < _h) _pixels[y * _w + x] = color; }
        public void SetPixel(int x, int y, Color color, int mipLevel) => SetPixel(x, y, color);
        public Color[] GetPixels() { var r = new Color[_pixels.Length]; for (int i = 0; i < r.Length; i++) r[i] = _pixels[i]; return r; }
        public Color[] GetPixels(int miplevel) => GetPixels();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixels(Color[] colors) { for (int i = 0; i < Math.Min(colors.Length, _pixels.Length); i++) _pixels[i] = colors[i]; }
        public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public Color32[] GetPixels32() => (Color32[])_pixels.Clone();
        public Color32[] GetPixels32(int miplevel) => GetPixels32();
        public void SetPixels32(Color32[] colors) { Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length)); }
        public void SetPixels32(Color32[] colors, int miplevel) => SetPixels32(colors);
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        /// <summary>
        /// Always four bytes per pixel in r, g, b, a order whatever the format, while Unity returns
        /// the bytes in the texture's own format, such as three a pixel for RGB24.
        /// </summary>
        public byte[] GetRawTextureData()
        {
            var b = new byte[_pixels.Length * 4];
            for (int i = 0; i < _pixels.Length; i++) { b[i * 4] = _pixels[i].r; b[i * 4 + 1] = _pixels[i].g; b[i * 4 + 2] = _pixels[i].b; b[i * 4 + 3] = _pixels[i].a; }
            return b;
        }
        public void LoadRawTextureData(byte[] data)
        {
            for (int i = 0; i < _pixels.Length && i * 4 + 3 < data.Length; i++) _pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }
        /// <summary>
        /// Apply does nothing here, because pixel edits reach GetPixel and the encoders at once,
        /// while Unity needs Apply to send them to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        /// <summary>
        /// The pixels and format stay as they are, while Unity converts the texture to a compressed
        /// format.
        /// </summary>
        public void Compress(bool highQuality) { }
        /// <summary>Copies a block of RenderTexture.active's pixels (what was blitted into it) here; with no active target
        /// (the screen, which the stand-in does not draw) the pixels stay as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            var rt = RenderTexture.active;
            if (rt == null) return;
            var src = rt.Pixels;
            int sx0 = (int)source.x, sy0 = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    int sx = sx0 + i, sy = sy0 + j, dx = destX + i, dy = destY + j;
                    if (sx < 0 || sy < 0 || sx >= rt.width || sy >= rt.height || dx < 0 || dy < 0 || dx >= _w || dy >= _h) continue;
                    _pixels[dy * _w + dx] = src[sy * rt.width + sx];
                }
        }

        /// <summary>Decodes PNG or JPG bytes into this texture.</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            // The size changes to the image's but format keeps its old value, while Unity sets the
            // format from the file (RGB24 for JPG, ARGB32 for PNG).
            Allocate(img.Width, img.Height);
            for (int y = 0; y < _h; y++)
                for (int x = 0; x < _w; x++)
                {
                    int s = ((_h - 1 - y) * _w + x) * 4; // image rows run top down; Unity's run bottom up
                    _pixels[y * _w + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            return true;
        }

        byte[] TopDownRgba()
        {
            var b = new byte[_w * _h * 4];
            for (int y = 0; y < _h; y++)
                for (int x = 0; x < _w; x++)
                {
                    var c = _pixels[y * _w + x]; int d = ((_h - 1 - y) * _w + x) * 4;
                    b[d] = c.r; b[d + 1] = c.g; b[d + 2] = c.b; b[d + 3] = c.a;
                }
            return b;
        }
        public byte[] EncodeToPNG()
        {
            using var ms = new MemoryStream();
            new ImageWriter().WritePng(TopDownRgba(), _w, _h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }
        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality)
        {
            using var ms = new MemoryStream();
            new ImageWriter().WriteJpg(TopDownRgba(), _w, _h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable) => tex.LoadImage(data, markNonReadable);
        public static bool LoadImage(this Texture2D tex, byte[] data) => tex.LoadImage(data);
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.EncodeToPNG();
        public static byte[] EncodeToJPG(this Texture2D tex, int quality) => tex.EncodeToJPG(quality);
        public static byte[] EncodeToJPG(this Texture2D tex) => tex.EncodeToJPG();
    }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public sealed class Sprite : Object
    {
        internal Sprite() { texture = new Texture2D(); rect = new Rect(0, 0, 4, 4); pivot = new Vector2(2, 2); pixelsPerUnit = 100; }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        /// <summary>
        /// Centred on the origin whatever the pivot, while Unity offsets a sprite's bounds by its
        /// pivot.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public Vector4 border => Vector4.zero;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        /// <summary>
        /// The border is dropped, so border stays zero, while Unity keeps the given border.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
            => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType);
    }
}
