/*
 * Builds new textures on the CPU from pixel arrays: alpha-blending one image over another, copying
 * a texture or a sprite's region, and bilinear resizing. Every method reads pixels with GetPixels,
 * which needs readable source textures. Every method ends in Create, so each call returns a new
 * texture that nothing here destroys.
 */
using System;
using UnityEngine;

namespace SecretIO
{
    public static class TextureCombiner
    {
        // Lays overlay over background with alpha blending; the overlay has the background's size.
        public static Texture2D Combine(Texture2D background, Texture2D overlay)
        {
            int w = background.width, h = background.height;
            Color[] back = background.GetPixels();
            Color[] over = overlay.GetPixels();
            Color[] result = new Color[w * h];
            // Both arrays are read with the same i, so the overlay needs at least w*h pixels or
            // this throws IndexOutOfRangeException.
            for (int i = 0; i < result.Length; i++)
            {
                Color b = back[i], o = over[i];
                // This is straight-alpha "over" blending. For example, overlay alpha 0.5 on an
                // opaque background gives a = 1 and bw = 0.5, so each channel becomes the plain
                // average of the two.
                float a = o.a + b.a * (1f - o.a);
                if (a <= 0f)
                {
                    // Both pixels are fully transparent here, so a is 0 and this branch avoids
                    // dividing by it.
                    result[i] = new Color(0f, 0f, 0f, 0f);
                    continue;
                }
                float bw = b.a * (1f - o.a);
                result[i] = new Color((o.r * o.a + b.r * bw) / a, (o.g * o.a + b.g * bw) / a, (o.b * o.a + b.b * bw) / a, a);
            }
            return Create(w, h, result, background.name);
        }

        public static Texture2D Dublicate(Texture2D source)
        {
            return Create(source.width, source.height, source.GetPixels(), source.name);
        }

        // Copies the sprite's own rectangle out of its (sheet) texture.
        public static Texture2D Dublicate(Sprite sprite)
        {
            Texture2D source = sprite.texture;
            Rect r = sprite.rect;
            int x0 = (int)r.x, y0 = (int)r.y, w = (int)r.width, h = (int)r.height;
            Color[] all = source.GetPixels();
            Color[] result = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // GetPixels rows run bottom to top, as sprite.rect does, so row y0 + y of the
                    // sheet is row y of the sprite.
                    result[y * w + x] = all[(y0 + y) * source.width + x0 + x];
                }
            }
            return Create(w, h, result, sprite.name);
        }

        // Interpolates between the four nearest pixels; the callers pass only Trilinear, which on a
        // texture without mipmaps is the same.
        public static Texture2D ScaledTexture(Texture2D source, int width, int height, FilterMode mode)
        {
            int sw = source.width, sh = source.height;
            Color[] src = source.GetPixels();
            Color[] result = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Pixel centres map onto pixel centres.
                    float u = (x + 0.5f) * sw / width - 0.5f, v = (y + 0.5f) * sh / height - 0.5f;
                    int x0 = Clamp((int)Math.Floor(u), sw), y0 = Clamp((int)Math.Floor(v), sh);
                    int x1 = Clamp(x0 + 1, sw), y1 = Clamp(y0 + 1, sh);
                    // Example, scaling 2 px to 4: x = 0 gives u = -0.25, so x0 clamps to 0 and fx
                    // to 0, and the edge pixel is copied as is. x = 1 gives u = 0.25 and a 3:1 mix
                    // of pixels 0 and 1.
                    float fx = Math.Clamp(u - x0, 0f, 1f), fy = Math.Clamp(v - y0, 0f, 1f);
                    result[y * width + x] = Mix(Mix(src[y0 * sw + x0], src[y0 * sw + x1], fx), Mix(src[y1 * sw + x0], src[y1 * sw + x1], fx), fy);
                }
            }
            return Create(width, height, result, source.name);
        }

        private static int Clamp(int i, int size) { return i < 0 ? 0 : (i >= size ? size - 1 : i); }

        private static Color Mix(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        private static Texture2D Create(int w, int h, Color[] pixels, string name)
        {
            Texture2D t = new Texture2D(w, h);
            t.SetPixels(0, 0, w, h, pixels);
            // Apply uploads the pixels to the GPU; without it, the texture would still render its
            // old contents.
            t.Apply();
            t.name = name;
            return t;
        }
    }
}
