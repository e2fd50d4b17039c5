/*
 * Captures the screen into textures, either plain or with a logo icon blended in at a padded
 * offset from the lower-left corner. Awake scales the padding and the icon once, by screen width
 * over the canvas reference width, and caches the icon as per-column pixel arrays that the logo
 * capture reads, so Awake must have run first. Each capture runs as a coroutine and replaces the
 * texture from the previous capture of the same kind.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CaptureScreenshot : MonoBehaviour
{
    public static CaptureScreenshot instance;

    public Texture2D screenshotWithLogoTexture;

    public Texture2D screenshotTexture;

    public Texture2D iconTexture;

    /// <summary>
    /// Icon colours indexed [x][y], filled in Awake from the scaled icon.
    /// </summary>
    public Color[][] iconPixels;

    /// <summary>
    /// Set in reference-resolution pixels and converted to screen pixels in Awake.
    /// </summary>
    public int paddingX;

    public int paddingY;

    public CanvasScaler cs;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // Only width is used, so both axes scale by the same factor: a reference width of 1080 on
        // a 2160-wide screen gives 2, turning a padding of 20 into 40 and a 100x50 icon into
        // 200x100.
        float multiplier = (Screen.width / cs.referenceResolution.x);

        paddingX = (int)(paddingX * multiplier);
        paddingY = (int)(paddingY * multiplier);

        int width = iconTexture.width;
        int height = iconTexture.height;

        iconTexture = ScaledTexture(iconTexture, (int)(width * multiplier), (int)(height * multiplier), FilterMode.Bilinear);

        // GetPixels returns rows from the bottom up, each left to right, so pixel (i, j) sits at
        // index width * j + i; with width 200, pixel (3, 2) is at index 403.
        Color[] iconColors = iconTexture.GetPixels();

        iconPixels = new Color[iconTexture.width][];
        for (int i = 0; i < iconTexture.width; i++)
        {
            iconPixels[i] = new Color[iconTexture.height];
            for (int j = 0; j < iconTexture.height; j++)
            {             
                iconPixels[i][j] = iconColors[iconTexture.width * j + i];
            }
        }
    }

    public void TakeScreenshotWithLogo()
    {
        StartCoroutine(TakeScreenshotWithLogoCoroutine());
    }

    public IEnumerator TakeScreenshotWithLogoCoroutine()
    {
        // Destroying the old texture means a reference kept from the previous call points at a
        // destroyed object afterwards.
        if (screenshotWithLogoTexture != null)
        {
            Destroy(screenshotWithLogoTexture);
        }

        // Waits until the frame has finished rendering so ReadPixels copies the complete frame.
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        screenshotWithLogoTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
        // Read screen contents into the texture
        screenshotWithLogoTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);

        for (int i = 0; i < iconPixels.Length; i++)
        {
            for (int j = 0; j < iconPixels[i].Length; j++)
            {
                // Blends with the icon's alpha as the weight: alpha 0 keeps the screen pixel, 1
                // replaces it, 0.5 mixes them equally.
                screenshotWithLogoTexture.SetPixel(paddingX + i, paddingY + j, Color.Lerp(screenshotWithLogoTexture.GetPixel(paddingX + i, paddingY + j), iconPixels[i][j], iconPixels[i][j].a / 1f));
            }
        }

        // Uploads the SetPixel changes; until then they exist only in the CPU copy.
        screenshotWithLogoTexture.Apply();       
    }

    public void TakeScreenshot()
    {
        StartCoroutine(TakeScreenshotCoroutine());
    }

    public IEnumerator TakeScreenshotCoroutine()
    {
        if (screenshotTexture != null)
        {
            Destroy(screenshotTexture);
        }

        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        screenshotTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
        screenshotTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);

        screenshotTexture.Apply();
    }

    /// <summary>
    /// Draws src stretched onto a new width x height render target and leaves that target active,
    /// so the caller can read the scaled image back.
    /// </summary>
    private static void GPUScale(Texture2D src, int width, int height, FilterMode fmode)
    {
        src.filterMode = fmode;

        src.Apply(true);

        //Create the render buffer
        RenderTexture rtt = new RenderTexture(width, height, 32);
        //Set render target
        Graphics.SetRenderTarget(rtt);

        //Setup 2D matrix in range 0..1, so nobody needs to care about sized
        GL.LoadPixelMatrix(0, 1, 1, 0);
        // Clears to transparent black so transparent parts of src stay transparent after the draw.
        GL.Clear(true, true, new Color(0, 0, 0, 0));

        //Then clear & draw the texture to fill the entire RenderTexture
        Graphics.DrawTexture(new Rect(0, 0, 1, 1), src);
    }

    /// <summary>
    /// GPUScale must run first, because ReadPixels copies from the render target it leaves active,
    /// starting at (0, 0).
    /// </summary>
    public static Texture2D ScaledTexture(Texture2D src, int width, int height, FilterMode mode = FilterMode.Trilinear)
    {
        var texR = new Rect(0, 0, width, height);
        GPUScale(src, width, height, mode);

        //Create new texture
        Texture2D result = new Texture2D(width, height, TextureFormat.ARGB32, true);
        result.Resize(width, height);

        //Apply data
        result.ReadPixels(texR, 0, 0, true);
        // Not applied here; GetPixels in Awake reads the CPU data ReadPixels filled in.
        return result;
    }
}
