// Stand-in for the native share sheet, preloader and rate dialog plugins (UM_ShareUtility, MNP, AndroidSocialGate,
// MobileNativeRateUs, MNDialogResult): shares are printed and recorded (an image is written as PNG under
// persistentDataPath/shared/), then reported through AndroidSocialGate.OnShareIntentCallback on the next frame;
// the rate dialog is printed and waits for the device's MobileNativeRateUs.Answer.
using System;
using System.Collections.Generic;
using System.IO;
using Landix.Outside;
using UnityEngine;

public static class UM_ShareUtility
{
    public static List<string> Shares = new List<string>();

    public static void ShareMedia(string caption, string message, Texture2D image = null)
    {
        Share("media", caption + " | " + message, image, "android.intent.chooser");
    }

    public static void TwitterShare(string status, Texture2D image = null)
    {
        Share("twitter", status, image, "com.twitter.android");
    }

    public static void FacebookShare(string message, string url)
    {
        Share("facebook", message + " | " + url, null, "com.facebook.katana");
    }

    static void Share(string kind, string text, Texture2D image, string package)
    {
        Console.WriteLine("SHARE " + kind + ": " + text);
        if (image != null)
        {
            string dir = Path.Combine(Application.persistentDataPath, "shared");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, (Directory.GetFiles(dir, "*.png").Length + 1) + ".png");
            File.WriteAllBytes(path, image.EncodeToPNG());
            Console.WriteLine("SHARE image: " + path);
            text += " [image " + path + "]";
        }
        Shares.Add(kind + ": " + text);
        OutsideFrame.Later(() => AndroidSocialGate.Report(true, package));
    }
}

public static class AndroidSocialGate
{
    public static event Action<bool, string> OnShareIntentCallback;

    internal static void Report(bool result, string package)
    {
        if (OnShareIntentCallback != null) OnShareIntentCallback(result, package);
    }
}

public static class MNP
{
    static bool shown;

    public static void ShowPreloader(string title, string message)
    {
        shown = true;
        Console.WriteLine("PRELOADER " + title + ": " + message);
    }

    public static void HidePreloader()
    {
        if (shown) Console.WriteLine("PRELOADER hidden");
        shown = false;
    }
}

public enum MNDialogResult { RATED, REMIND, DECLINED }

public class MobileNativeRateUs
{
    static MobileNativeRateUs pending;

    readonly string title, message, yes, later, no;
    string androidAppUrl;
    public event Action<MNDialogResult> OnComplete;

    public MobileNativeRateUs(string title, string message, string yes, string later, string no)
    {
        this.title = title; this.message = message; this.yes = yes; this.later = later; this.no = no;
    }

    public void SetAppleId(string id) { } // the Android dialog has no use for the Apple id
    public void SetAndroidAppUrl(string url) { androidAppUrl = url; }

    public void Start()
    {
        pending = this;
        Console.WriteLine("RATE DIALOG " + title + ": " + message + " [RATED: " + yes + "] [REMIND: " + later + "] [DECLINED: " + no + "] (store " + androidAppUrl + ")");
    }

    // Device feed: the user presses one of the pending dialog's buttons.
    public static void Answer(MNDialogResult result)
    {
        MobileNativeRateUs d = pending;
        if (d == null) { Console.WriteLine("RATE DIALOG: none open"); return; }
        pending = null;
        Console.WriteLine("RATE DIALOG answered " + result);
        if (d.OnComplete != null) d.OnComplete(result);
    }
}
