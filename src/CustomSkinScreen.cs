/*
 * Loads, edits and saves a fixed set of paintable skin textures, showing one at a time on a
 * MobilePaint canvas. Awake keeps a single instance, creates the skin folder with blank PNGs on
 * first run, pastes any saved PNGs into the images array and hides the painting objects.
 * OpenSkinTool picks a skin by name and shows the canvas. Save cuts the canvas through the mask
 * into a PNG, updates the in-memory image, raises OnSkinUpdated and returns to the shop screen.
 * index and filePath are shared state that SelectSkin and NextImage always update together.
 */
using SecretIO;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using unitycoder_MobilePaint;
using GameAnalyticsSDK;
using System.IO;

public class CustomSkinScreen : MonoBehaviour
{
    public ColorPicker brushColorPicker;
    public MobilePaint mobilePaint;
    public Text saveButtonText;
    public Text dismissButtonText;
    public SpriteRenderer gameMask;
    MeshRenderer mobilePaintRenderer;
    MeshCollider mobilePaintCollider;
    public Texture2D mask;
    private string filePath;
    [SerializeField]
    private Texture2D texture;
    public Texture2D[] images;
    public Texture2D emptyCustomSkin;
    /// <summary>
    /// Slot of images being edited; filePath is kept pointing at that slot's PNG.
    /// </summary>
    private int index;
    public delegate void SkinUpdateEvent(string name, Sprite sprite);
    public static event SkinUpdateEvent OnSkinUpdated;
    /// <summary>
    /// Singleton set by the first Awake; any later copy removes this component and skips all setup.
    /// </summary>
    public static CustomSkinScreen instance = null;
    // Use this for initialization
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
            return;
        }
        // First run only: writes one blank PNG per image slot, named from the blank texture's name
        // plus the slot number. A failed write returns from Awake and leaves the rest of setup
        // undone.
        if (!Directory.Exists(Values.instance.CUSTOM_SKINS_ROOT_PATH))
        {
            Directory.CreateDirectory(Values.instance.CUSTOM_SKINS_ROOT_PATH);
            byte[] blankSkin = emptyCustomSkin.EncodeToPNG();
            for (int sk = 0; sk < images.Length; sk++)
            {
                try
                {
                    File.WriteAllBytes(GetFilePath(emptyCustomSkin.name + sk), blankSkin);
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        for (int i = 0; i < images.Length; i++)
        {
            string path = GetFilePath(images[i].name);

            if (File.Exists(path))
            {
                byte[] data = File.ReadAllBytes(path);
                // The 2×2 size is a placeholder; LoadImage resizes the texture to the PNG's
                // dimensions.
                Texture2D texture2D = new Texture2D(2, 2);
                texture2D.LoadImage(data);
                // Saved PNGs are mask-sized, so they are pasted back starting a quarter of the
                // image width in, the same offset Save reads the canvas from.
                images[i].SetPixels(images[i].width / 4, 0, texture2D.width, texture2D.height, texture2D.GetPixels());
            }
        }
        // index is still 0 here, so the first image is on the canvas at start.
        filePath = GetFilePath(images[index].name);
        mobilePaint.SetCanvasImage(images[index]);

        brushColorPicker.onValueChanged.AddListener(color => { mobilePaint.SetPaintColor(color); });

        mobilePaintCollider = mobilePaint.GetComponent<MeshCollider>();
        mobilePaintRenderer = mobilePaint.GetComponent<MeshRenderer>();

        // Painting objects stay hidden until OpenSkinTool enables them.
        gameMask.enabled = false;
        mobilePaintRenderer.enabled = false;
        mobilePaintCollider.enabled = false;
    }

    void Start()
    {
        saveButtonText.text = LanguageHandler.language.customSkin.save;
        dismissButtonText.text = LanguageHandler.language.customSkin.dismiss;
    }

    public void OpenSkinTool(string name)
    {
        GameAnalytics.NewDesignEvent("CustomSkinToolOpened");

        int skinIndex = GetSkinIndex(name);

        // An unknown name yields -1, so nothing is selected or shown.
        if (skinIndex > -1)
        {
            SelectSkin(skinIndex);

            gameMask.enabled = true;
            mobilePaintRenderer.enabled = true;
            mobilePaintCollider.enabled = true;
        }
    }

    public void CloseSkinTool()
    {
        GameAnalytics.NewDesignEvent("CustomSkinToolClosed");

        gameMask.enabled = false;
        mobilePaintRenderer.enabled = false;
        mobilePaintCollider.enabled = false;
        SecretIO.UIScreenController.instance.ChangeScreen(SecretIO.UIScreenType.Shop);
    }

    public void Save()
    {
        GameAnalytics.NewDesignEvent("CustomSkinSaved");

        texture = mobilePaint.GetCanvasAsTexture();

        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }

        // The output has the mask's size. Transparent
        // mask pixels become transparent white. Opaque pure-white pixels copy the canvas shifted a
        // quarter canvas width right, and any other opaque colour becomes black. For example, with
        // a 1024-wide canvas, mask column 10 reads canvas column 266.
        Texture2D t = new Texture2D(mask.width, mask.height);

        for (int x = 0; x < mask.width; x++)
        {
            for (int y = 0; y < mask.height; y++)
            {
                if (mask.GetPixel(x, y).a > 0.5f)
                {

                    if (mask.GetPixel(x, y).Equals(Color.white))
                    {
                        t.SetPixel(x, y, texture.GetPixel(x + texture.width / 4, y));
                    }
                    else
                    {
                        t.SetPixel(x, y, Color.black);
                    }
                }
                else
                {
                    t.SetPixel(x, y, new Color(1, 1, 1, 0));
                }
            }
        }

        t.Apply();

        // The full canvas, not the masked cut, goes back into the in-memory image so reopening the
        // skin shows the edit. Canvas and image sizes must match for SetPixels32.
        images[index].SetPixels32(texture.GetPixels32());
        images[index].Apply();

        try
        {
            byte[] bytes = t.EncodeToPNG();
            File.WriteAllBytes(filePath, bytes);

            // The sprite is built only when a listener exists, and it is named after the slot so
            // listeners can match it.
            if (OnSkinUpdated != null)
            {
                Sprite frame = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * .5f);
                frame.name = images[index].name;
                OnSkinUpdated(images[index].name, frame);
            }

        }
        catch (Exception e)
        {
            // Encoding, write or listener errors are only logged; the tool still hides and returns
            // to the shop.
            GamePhoDebug.Log("error on custom skin : " + e.Message);
        }

        gameMask.enabled = false;
        mobilePaintRenderer.enabled = false;
        mobilePaintCollider.enabled = false;
        SecretIO.UIScreenController.instance.ChangeScreen(SecretIO.UIScreenType.Shop);
    }

    public Sprite[] GetCustomSkinSprites()
    {
        List<Sprite> sprites = new List<Sprite>();

        string[] files = Directory.GetFiles(Values.instance.CUSTOM_SKINS_ROOT_PATH);

        // Returns null, not an empty array, when the folder holds no files.
        if (!Directory.Exists(Values.instance.CUSTOM_SKINS_ROOT_PATH) || files.Length == 0)
        {
            return null;
        }

        files = Directory.GetFiles(Values.instance.CUSTOM_SKINS_ROOT_PATH);

        for (int j = 0; j < files.Length; j++)
        {
            // Ordinal comparison, so only lowercase ".png" files are loaded; each sprite is named
            // after its file without extension.
            if (Path.GetExtension(files[j]).Equals(".png"))
            {
                byte[] data = File.ReadAllBytes(files[j]);
                Texture2D texture2D = new Texture2D(2, 2);
                texture2D.LoadImage(data);
                Sprite frame = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), Vector2.one * .5f);
                frame.name = Path.GetFileNameWithoutExtension(files[j]);
                sprites.Add(frame);
            }
        }

        return sprites.ToArray();
    }

    public void NextImage()
    {
        // Wraps around; for example, with 3 images index 2 becomes 0.
        index = (index + 1) % images.Length;
        mobilePaint.SetCanvasImage(images[index]);
        filePath = GetFilePath(images[index].name);
    }

    /// <summary>
    /// i is not range-checked; OpenSkinTool passes only indexes found by GetSkinIndex.
    /// </summary>
    public void SelectSkin(int i)
    {
        index = i;
        mobilePaint.SetCanvasImage(images[index]);
        filePath = GetFilePath(images[index].name);
    }

    private static string GetFilePath(string fileName)
    {
        // Nothing is inserted between root and name, so the root path must end with its own
        // separator.
        return new StringBuilder().Append(Values.instance.CUSTOM_SKINS_ROOT_PATH).Append(fileName).Append(".png").ToString();
    }


    private int GetSkinIndex(string name)
    {
        for (int i = 0; i < images.Length; i++)
        {
            // Exact, case-sensitive name match; the first hit wins.
            if (images[i].name.Equals(name))
            {
                return i;
            }
        }
        return -1;
    }
}
