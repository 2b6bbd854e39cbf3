// Stand-in for Unity's RenderTexture and Graphics.Blit: a render target with a real pixel buffer (cameras draw nothing into it).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16, BGRA32 = 20 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    public class RenderTexture : Texture
    {
        int _w, _h;
        Color32[] _pixels;
        bool _created;

        /// <summary>A placeholder render target (a scene or project asset): 256×256.</summary>
        internal RenderTexture() : this(256, 256, 24) { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            _w = Math.Max(1, width); _h = Math.Max(1, height);
            this.depth = depth; this.format = format; sRGB = readWrite != RenderTextureReadWrite.Linear;
        }
        public RenderTexture(RenderTexture textureToCopy) : this(textureToCopy.width, textureToCopy.height, textureToCopy.depth, textureToCopy.format) { }

        public override int width { get => _w; set { if (value != _w) { _w = Math.Max(1, value); _pixels = null; } } }
        public override int height { get => _h; set { if (value != _h) { _h = Math.Max(1, value); _pixels = null; } } }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool sRGB { get; private set; }
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        public bool enableRandomWrite { get; set; }

        /// <summary>
        /// Create only sets a flag and returns true, whereas Unity allocates the GPU surface here.
        /// </summary>
        public bool Create() { _created = true; return true; }
        public bool IsCreated() => _created;
        public void Release() { _created = false; _pixels = null; }
        public void DiscardContents() { }
        public void DiscardContents(bool discardColor, bool discardDepth) { }
        public void MarkRestoreExpected() { }

        /// <summary>The target's pixels, bottom row first (transparent black until something is blitted in).</summary>
        internal Color32[] Pixels
        {
            get
            {
                if (_pixels == null || _pixels.Length != _w * _h) _pixels = new Color32[_w * _h];
                _created = true;
                return _pixels;
            }
        }

        /// <summary>The target that ReadPixels reads from (null: the screen).</summary>
        public static RenderTexture active { get; set; }

        static readonly List<RenderTexture> _pool = new List<RenderTexture>();
        static RenderTexture() { Engine.ResetHooks += () => { lock (_pool) _pool.Clear(); active = null; }; }
        public static RenderTexture GetTemporary(int width, int height) => GetTemporary(width, height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 1);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 1);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => GetTemporary(width, height, depthBuffer, format, RenderTextureReadWrite.Default, 1);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) => GetTemporary(width, height, depthBuffer, format, readWrite, 1);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing)
        {
            lock (_pool)
            {
                // Reuse matches only size, depth and format; Unity also matches antiAliasing and
                // readWrite.
                var i = _pool.FindIndex(t => t._w == width && t._h == height && t.depth == depthBuffer && t.format == format && !t._destroyed);
                if (i >= 0) { var t = _pool[i]; _pool.RemoveAt(i); return t; }
            }
            return new RenderTexture(width, height, depthBuffer, format, readWrite) { antiAliasing = antiAliasing, name = "TempBuffer" };
        }
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null) return;
            // Pooled textures stay until the reset hook clears the pool, while Unity frees
            // temporaries left unused for a few frames.
            lock (_pool) if (!_pool.Contains(temp)) _pool.Add(temp);
        }
    }

    public static class Graphics
    {
        /// <summary>Copies the source's pixels into the destination, scaled to its size (nearest pixel). A material is not applied.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            // A null destination returns here, whereas Unity then blits to the screen.
            if (dest == null || source == null) return;
            var dst = dest.Pixels;
            int dw = dest.width, dh = dest.height;
            switch (source)
            {
                case Texture2D t2:
                {
                    var src = t2.GetPixels32();
                    Resample(src, t2.width, t2.height, dst, dw, dh);
                    break;
                }
                case RenderTexture rt:
                    Resample((Color32[])rt.Pixels.Clone(), rt.width, rt.height, dst, dw, dh);
                    break;
            }
        }
        /// <summary>
        /// Material and pass are ignored, so no shader runs as it would in Unity.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) => Blit(source, dest);
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) => Blit(source, dest);
        /// <summary>
        /// Scale and offset are ignored, unlike in Unity.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset) => Blit(source, dest);
        /// <summary>
        /// These do nothing here, while Unity draws into the active target through the material.
        /// </summary>
        public static void Blit(Texture source, Material mat) { }
        public static void Blit(Texture source, Material mat, int pass) { }

        internal static void Resample(Color32[] src, int sw, int sh, Color32[] dst, int dw, int dh)
        {
            for (int y = 0; y < dh; y++)
            {
                int sy = Math.Min(sh - 1, (int)((y + 0.5f) * sh / dh));
                for (int x = 0; x < dw; x++)
                {
                    int sx = Math.Min(sw - 1, (int)((x + 0.5f) * sw / dw));
                    dst[y * dw + x] = src[sy * sw + sx];
                }
            }
        }
    }
}
