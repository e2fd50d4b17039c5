// Stand-in for the Unity engine's textures: Texture, Texture2D (real RGBA pixels, PNG through StbImageSharp/StbImageWriteSharp,
// pixel (0,0) at the bottom left as in Unity), Sprite, RenderTexture (a pixel buffer), Graphics and GL (draw into a RenderTexture only).
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;
using ReadComponents = StbImageSharp.ColorComponents;
using WriteComponents = StbImageWriteSharp.ColorComponents;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public class Texture : Object
    {
        int w, h;
        public virtual int width { get { return w; } set { w = value; } }
        public virtual int height { get { return h; } set { h = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        int w, h;
        Color32[] px;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mipChain argument is ignored: unlike Unity, no mipmap levels are ever built.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must not be negative");
            format = textureFormat;
            Alloc(width, height);
        }

        void Alloc(int width, int height)
        {
            w = width; h = height; px = new Color32[width * height];
            // A new Unity texture starts out grey (205,205,205,205).
            var c = new Color32(205, 205, 205, HasAlpha ? (byte)205 : (byte)255);
            for (int i = 0; i < px.Length; i++) px[i] = c;
        }

        bool HasAlpha => format != TextureFormat.RGB24;

        public override int width { get { return w; } set { throw new NotSupportedException("Texture2D.width cannot be set; use Resize"); } }
        public override int height { get { return h; } set { throw new NotSupportedException("Texture2D.height cannot be set; use Resize"); } }

        Color32 Store(Color32 c) { if (!HasAlpha) c.a = 255; return c; }

        // Coordinates outside the texture repeat it (Unity's default wrap mode).
        int Wrap(int v, int size)
        {
            if (size <= 0) return 0;
            v %= size; return v < 0 ? v + size : v;
        }

        public Color GetPixel(int x, int y) => GetPixel32(x, y);
        Color32 GetPixel32(int x, int y) => w == 0 || h == 0 ? new Color32(0, 0, 0, 0) : px[Wrap(y, h) * w + Wrap(x, w)];

        public Color GetPixelBilinear(float u, float v)
        {
            if (w == 0 || h == 0) return Color.clear;
            float fx = u * w - 0.5f, fy = v * h - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color b = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.LerpUnclamped(a, b, ty);
        }

        /// <summary>
        /// Writes outside the texture are dropped here, while Unity wraps or clamps such
        /// coordinates according to the texture's wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            px[y * w + x] = Store(color);
        }

        void CheckBlock(int x, int y, int bw, int bh)
        {
            if (x < 0 || y < 0 || bw < 0 || bh < 0 || x + bw > w || y + bh > h)
                throw new ArgumentException(string.Format("Texture rectangle is out of bounds ({0},{1} {2}x{3} on {4}x{5})", x, y, bw, bh, w, h));
        }

        public Color[] GetPixels() => GetPixels(0, 0, w, h);
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = px[(y + j) * w + x + i];
            return r;
        }

        public void SetPixels(Color[] colors) => SetPixels(0, 0, w, h, colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) px[(y + j) * w + x + i] = Store(colors[j * blockWidth + i]);
        }

        public Color32[] GetPixels32() => (Color32[])px.Clone();
        public void SetPixels32(Color32[] colors) => SetPixels32(0, 0, w, h, colors);
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) px[(y + j) * w + x + i] = Store(colors[j * blockWidth + i]);
        }

        // The pixels are used as they are set; there is no GPU copy to upload.
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        public bool Resize(int width, int height) { Alloc(width, height); return true; }

        public byte[] EncodeToPNG()
        {
            bool alpha = HasAlpha;
            var data = Flipped(alpha);
            using (var ms = new MemoryStream())
            {
                new ImageWriter().WritePng(data, w, h, alpha ? WriteComponents.RedGreenBlueAlpha : WriteComponents.RedGreenBlue, ms);
                return ms.ToArray();
            }
        }

        // Rows top-down as image files store them.
        byte[] Flipped(bool alpha)
        {
            int n = alpha ? 4 : 3;
            var data = new byte[w * h * n];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = px[(h - 1 - y) * w + x];
                    int o = (y * w + x) * n;
                    data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b;
                    if (alpha) data[o + 3] = c.a;
                }
            return data;
        }

        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            ImageResult img;
            try { img = ImageResult.FromMemory(data, ReadComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null || img.Data == null) return false;
            bool png = data.Length > 4 && data[0] == 0x89 && data[1] == (byte)'P';
            format = png ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            Alloc(img.Width, img.Height);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int o = ((h - 1 - y) * w + x) * 4;
                    px[y * w + x] = Store(new Color32(img.Data[o], img.Data[o + 1], img.Data[o + 2], img.Data[o + 3]));
                }
            return true;
        }

        // The renderer is not rebuilt: reading the screen gives the main camera's clear colour; reading a RenderTexture made
        // active in this frame (Graphics.SetRenderTarget / RenderTexture.active) copies its pixels.
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            int sx = (int)Math.Round(source.x), sy = (int)Math.Round(source.y);
            int sw = (int)Math.Round(source.width), sh = (int)Math.Round(source.height);
            RenderTexture rt = RenderTexture.Current;
            Camera cam = rt == null ? Camera.main : null;
            Color32 clear = rt == null ? (Color32)(cam != null ? cam.backgroundColor : Color.black) : new Color32();
            for (int j = 0; j < sh; j++)
                for (int i = 0; i < sw; i++)
                {
                    int dx = destX + i, dy = destY + j;
                    if (dx < 0 || dy < 0 || dx >= w || dy >= h) continue;
                    Color32 c;
                    if (rt != null)
                    {
                        int rx = sx + i, ry = sy + j;
                        if (rx < 0 || ry < 0 || rx >= rt.width || ry >= rt.height) continue;
                        c = rt.Pixels[ry * rt.width + rx];
                    }
                    else c = clear;
                    px[dy * w + dx] = Store(c);
                }
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        /// <summary>
        /// Unlike Unity, the pivot and pixelsPerUnit arguments are ignored here, and the sprite
        /// keeps only its texture and rect.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            if (rect.x < 0 || rect.y < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
            {
                Debug.LogError("Could not create sprite (" + rect + " is outside the " + texture.width + "x" + texture.height + " texture).");
                return null;
            }
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture active_;
        static int activeFrame = -1;
        internal Color32[] Pixels;

        /// <summary>
        /// The depth argument is ignored: this render texture holds colour pixels only and has no
        /// depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            base.width = width; base.height = height;
            Pixels = new Color32[width * height];
        }

        public static RenderTexture active { get { return active_; } set { active_ = value; activeFrame = Engine.FrameCount; } }
        // The cameras draw to the screen again each frame, so a target only stays current within the frame it was set.
        internal static RenderTexture Current => activeFrame == Engine.FrameCount && active_ != null ? active_ : null;

        internal void Fill(Color c) { Color32 v = c; for (int i = 0; i < Pixels.Length; i++) Pixels[i] = v; }
    }

    public static class GL
    {
        internal static float left, right, bottom, top;
        internal static bool custom;

        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
            GL.left = left; GL.right = right; GL.bottom = bottom; GL.top = top; custom = true;
        }
        /// <summary>
        /// The clearDepth argument does nothing here. When no render texture is current in this
        /// frame, nothing is cleared, whereas Unity would clear the screen.
        /// </summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            var rt = RenderTexture.Current;
            if (clearColor && rt != null) rt.Fill(backgroundColor);
        }
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }

        /// <summary>
        /// Unlike Unity, this stub draws only Texture2D sources into a render texture made current
        /// in this frame. A RenderTexture source, or drawing to the screen, produces nothing.
        /// </summary>
        public static void DrawTexture(Rect screenRect, Texture texture)
        {
            var rt = RenderTexture.Current;
            var src = texture as Texture2D;
            if (rt == null || src == null) return;
            int W = rt.width, H = rt.height;
            float l = GL.custom ? GL.left : 0, r = GL.custom ? GL.right : W, b = GL.custom ? GL.bottom : 0, t = GL.custom ? GL.top : H;
            if (screenRect.width == 0 || screenRect.height == 0 || r == l || t == b) return;
            bool point = src.filterMode == FilterMode.Point;
            for (int py = 0; py < H; py++)
            {
                float y = b + (py + 0.5f) / H * (t - b);
                // As in Unity's GUI convention the rect's yMin edge shows the top of the texture.
                float v = 1f - (y - screenRect.y) / screenRect.height;
                if (v < 0 || v > 1) continue;
                for (int px = 0; px < W; px++)
                {
                    float x = l + (px + 0.5f) / W * (r - l);
                    float u = (x - screenRect.x) / screenRect.width;
                    if (u < 0 || u > 1) continue;
                    rt.Pixels[py * W + px] = point ? src.GetPixel((int)Math.Min(u * src.width, src.width - 1), (int)Math.Min(v * src.height, src.height - 1)) : src.GetPixelBilinear(u, v);
                }
            }
        }
    }
}
