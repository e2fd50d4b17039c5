/*
 * Writes the MobilePaint canvas, cut through a mask, to costume.png in the persistent data folder.
 * Awake sets the shared file path and forwards brush colour changes to the canvas, so Save relies
 * on Awake having run first.
 */
using UnityEngine;
using unitycoder_MobilePaint;
using System.IO;
using UnityEngine.UI;

public class SavePicture : MonoBehaviour
{
    private Texture2D texture;
    private string imageKey = "imageKey";
    private string sizeKey = "sizeKey";
    private int pixelSize;

    public MobilePaint mobilePaint;

    static string CostumeName = "costume.png";
    static string CostumePath;
    public Image img;
    public Texture2D mask;
    public RawImage outputImg;

    public ColorPicker backgroundColorPicker, brushColorPicker;

    void Awake()
    {
        CostumePath = Application.persistentDataPath + "/" + CostumeName;
        brushColorPicker.onValueChanged.AddListener(color => { mobilePaint.SetPaintColor(color); });
    }

    void OnEnable()
    {
    }
    public void Save()
    {
        texture = mobilePaint.GetCanvasAsTexture();

        if (File.Exists(CostumePath))
        {
            File.Delete(CostumePath);
        }

        GamePhoDebug.Log(CostumePath);

        GamePhoDebug.Log("texture : " + texture.width + "-" + texture.height);
        GamePhoDebug.Log("mask : " + mask.width + "-" + mask.height);

        // Output has the mask's size; opaque mask pixels copy the canvas, and the rest become
        // transparent white.
        Texture2D t = new Texture2D(mask.width, mask.height);

        for (int x = 0; x < mask.width; x++)
        {
            for (int y = 0; y < mask.height; y++)
            {

                if (mask.GetPixel(x, y).a > 0.5f)
                {
                    // The source column is shifted right by a quarter canvas width less 12. For
                    // example, x 0 on a 1024-wide canvas reads column 244.
                    t.SetPixel(x, y, texture.GetPixel(x + texture.width / 4 - 12, y));

                }
                else
                {
                    t.SetPixel(x, y, new Color(1f, 1f, 1f, 0));
                }
            }
        }

        t.Apply();

        byte[] bytes = t.EncodeToPNG();
        System.IO.File.WriteAllBytes(CostumePath, bytes);
        // Both textures are destroyed after the write and neither is reused; the next Save grabs a
        // fresh canvas texture.
        Destroy(texture);
        Destroy(t);
    }
}
