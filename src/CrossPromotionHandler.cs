/*
 * Fetches a cross-promotion offer from a remote service each time the session count changes, and
 * reports clicks and other events back to it. Every request has the same shape: a payload struct
 * is turned into JSON, AES-encrypted, wrapped as {"data":"..."}, posted with a JSON content type,
 * and then polled frame by frame until it finishes or the timeout passes. An offer reply is
 * unwrapped and decrypted the same way, and its image comes from a PlayerPrefs cache or a
 * download. OnCrossPromotionSuccess is raised only once a texture exists.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using SecretIO;
using System.Collections.Generic;

/// <summary>
/// Offer handed to OnCrossPromotionSuccess subscribers; texture is never null when the event is
/// raised.
/// </summary>
public struct CrossPromotionResult
{
    public string appName;
    public string appUrl;
    public string appBundleId;
    public Texture2D texture;

    public CrossPromotionResult(string appName, string appUrl, string appBundleId, Texture2D texture)
    {
        this.appName = appName;
        this.appUrl = appUrl;
        this.appBundleId = appBundleId;        
        this.texture = texture;
    }
}

public class CrossPromotionHandler : MonoBehaviour
{
    private const string crossPromotionURL = "http://203.0.113.10";

    /// <summary>
    /// JsonUtility writes each field under its own name, so these names are the JSON keys the
    /// service receives.
    /// </summary>
    [System.Serializable]
    private struct CrossPromotionGetData
    {
        public string udid;
        public string os;
        public string bundleId;
        public int sessionId;

        public CrossPromotionGetData(string udid, string os, string bundleId, int sessionId)
        {
            this.udid = udid;
            this.os = os;
            this.bundleId = bundleId;
            this.sessionId = sessionId;
        }
    }

    /// <summary>
    /// Payload for /api/action: type names the event and appBundleId carries its target, which for
    /// social events is a SocialEvent name rather than a bundle id.
    /// </summary>
    [System.Serializable]
    private struct CrossPromotionPostData
    {
        public string udid;
        public string os;
        public string bundleId;
        public int sessionId;
        public string type;
        public string appBundleId;

        public CrossPromotionPostData(string udid, string os, string bundleId, int sessionId, string type, string appBundleId)
        {
            this.udid = udid;
            this.os = os;
            this.bundleId = bundleId;
            this.sessionId = sessionId;
            this.type = type;
            this.appBundleId = appBundleId;
        }
    }

    /// <summary>
    /// Decrypted offer reply; keys absent from the JSON leave their field at its default, null or
    /// 0. version becomes part of the image cache key.
    /// </summary>
    [System.Serializable]
    private struct CrossPromotionServiceResult
    {
        public string imageUrl;
        public string appName;
        public string appUrl;
        public string appBundleId;
        public int version;
    }

    /// <summary>
    /// Outer envelope of both requests and replies; data holds the encrypted JSON string.
    /// </summary>
    [System.Serializable]
    private struct Data
    {
        public string data;
    }

    public enum SocialEvent
    {
        Twitter,
        Facebook,
        FacebookLoggedIn
    }

    public delegate void CrossPromotionEvent(CrossPromotionResult result);
    public static event CrossPromotionEvent OnCrossPromotionSuccess;

    /// <summary>
    /// The null check skips the call when nobody has subscribed.
    /// </summary>
    public void CrossPromotionSuccess(CrossPromotionResult result)
    {
        if (OnCrossPromotionSuccess != null)
        {
            OnCrossPromotionSuccess(result);
        }
    }

    private void Awake()
    {
        // headers is static, so this also sets the Content-Type for the static send methods; it is
        // present only after some instance has woken.
        headers["Content-Type"] = "application/json";
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled handler is not called through the
        // static event.
        UIScreenController.OnSessionCountChanged += Handle_OnSessionCountChanged;
    }

    private void OnDisable()
    {
        UIScreenController.OnSessionCountChanged -= Handle_OnSessionCountChanged;
    }  

    private void Handle_OnSessionCountChanged()
    {
        // Stopping first means only the latest session count is requested; an earlier request's
        // coroutine is ended without finishing.
        StopAllCoroutines();
        StartCoroutine(DataFromServer(Values.instance.CrossPromotionTimeOut));
    }

    private static Dictionary<string, string> headers = new Dictionary<string, string>();

    private IEnumerator DataFromServer(float timeOut)
    {
        // Reads the session count from UIScreenController.instance, so that object must exist
        // before this runs.
        string data = JsonUtility.ToJson(new CrossPromotionGetData(SystemInfo.deviceUniqueIdentifier, Application.platform.ToString(), Application.bundleIdentifier, UIScreenController.instance.SessionCount));
        string dataString = "{\"data\":\"" + GamePhoSecurity.EncryptStringAES(data) + "\"}";

        GamePhoDebug.Log(dataString);

        byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(dataString);

        // Passing a body makes WWW send a POST.
        WWW www = new WWW(crossPromotionURL + "/api/ads", dataBytes, headers);

        // Time is summed before each yield and checked after it, so a 5-second timeout at 60 fps
        // gives up after about 300 frames. Time.deltaTime is scaled time, so with timeScale 0 the
        // timeout never passes.
        float time = 0;
        bool timedOut = false;
        while (!www.isDone)
        {
            time += Time.deltaTime;
            yield return null;

            if (time > timeOut)
            {
                timedOut = true;
                break;
            }
        }

        if (!timedOut)
        {
            // An error ends the fetch and raises no event.
            if (!string.IsNullOrEmpty(www.error))
            {
                www.Dispose();
                yield break;
            }
            else
            {
                if (!string.IsNullOrEmpty(www.text))
                {
                    GamePhoDebug.LogError(www.text);

                    // Unwraps in two steps: the envelope's data string is decrypted, then parsed
                    // as the offer.
                    Data envelope = JsonUtility.FromJson<Data>(www.text);

                    CrossPromotionServiceResult cpsr = JsonUtility.FromJson<CrossPromotionServiceResult>(GamePhoSecurity.DecryptStringAES(envelope.data));

                    GamePhoDebug.LogError(cpsr.imageUrl);

                    // Waits for the image before www is disposed; a failed download raises
                    // nothing.
                    yield return StartCoroutine(DownloadImageOrLoadFromCache(cpsr.imageUrl, cpsr.appBundleId, cpsr.version, texture =>
                    {
                        if (texture != null)
                            CrossPromotionSuccess(new CrossPromotionResult(cpsr.appName, cpsr.appUrl, cpsr.appBundleId, texture));
                    }));
                }
                www.Dispose();
            }
        }
        else
        {
            www.Dispose();
        }
    }

    /// <summary>
    /// Cached images come from PlayerPrefs; otherwise the image is downloaded and cached. callback
    /// gets null when the download fails or the bytes are not an image.
    /// </summary>
    public static IEnumerator DownloadImageOrLoadFromCache(string url, string bundleId, int version, System.Action<Texture2D> callback)
    {
        Texture2D texture = new Texture2D(2,2);

        // E.g. bundleId "a.b", a url ending "banner.png" and version 3 give "a.b-banner-3", so
        // raising version forces a fresh download.
        string filename = bundleId + "-" + Path.GetFileNameWithoutExtension(url) + "-" + version;

        GamePhoDebug.Log("justFilename " + filename);

        if (PlayerPrefs.HasKey(filename))
        {
            // The stored value is base64 PNG; LoadImage resizes the 2x2 placeholder to the image's
            // real size.
            texture.LoadImage(System.Convert.FromBase64String(PlayerPrefs.GetString(filename)));
            while (texture == null)
            {
                yield return 0;
            }
            callback(texture);
        }
        else
        {           
            // No body, so this is a GET.
            WWW www = new WWW(url);
            yield return www;
            
            // An error or a body that is no image loads nothing, and nothing is cached.
            if (string.IsNullOrEmpty(www.error) && texture.LoadImage(www.bytes))
            {
                // Re-encodes the decoded texture, so any downloaded image format is stored as PNG.
                PlayerPrefs.SetString(filename, System.Convert.ToBase64String(texture.EncodeToPNG()));
                GamePhoDebug.Log("loaded from planetary cloud data system - and saved to device : " + texture.name);
                callback(texture);
            }
            else
            {
                GamePhoDebug.Log("null");
                callback(null);
            }
            www.Dispose();
        }
    }

    /// <summary>
    /// Reports a click on an offer, then opens url whatever the outcome, including a timeout or
    /// error. The preloader shown first is hidden just before the URL opens.
    /// </summary>
    public static IEnumerator SendClickToServer(string url, string appBundleId, float timeOut)
    {
        MNP.ShowPreloader(LanguageHandler.language.shareLoading.title, LanguageHandler.language.shareLoading.message);

        string data = JsonUtility.ToJson(new CrossPromotionPostData(SystemInfo.deviceUniqueIdentifier, Application.platform.ToString(), Application.bundleIdentifier, UIScreenController.instance.SessionCount, "click", appBundleId));
        string dataString = "{\"data\":\"" + GamePhoSecurity.EncryptStringAES(data) + "\"}";

        GamePhoDebug.Log(dataString);

        byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(dataString);

        WWW www = new WWW(crossPromotionURL + "/api/action", dataBytes, headers);

        float time = 0;
        bool timedOut = false;
        while (!www.isDone)
        {
            time += Time.deltaTime;
            yield return null;

            if (time > timeOut)
            {
                timedOut = true;
                break;
            }
        }

        www.Dispose();
        MNP.HidePreloader();
        Application.OpenURL(url);
    }

    /// <summary>
    /// Reports a social button press with type "SOCIAL_MEDIA_CLICKED" and the event name in
    /// appBundleId; no result is reported.
    /// </summary>
    public static IEnumerator SendSocialMediaClickToServer(SocialEvent socialEvent, float timeOut)
    {
        string data = JsonUtility.ToJson(new CrossPromotionPostData(SystemInfo.deviceUniqueIdentifier, Application.platform.ToString(), Application.bundleIdentifier, UIScreenController.instance.SessionCount, "SOCIAL_MEDIA_CLICKED", socialEvent.ToString()));
        string dataString = "{\"data\":\"" + GamePhoSecurity.EncryptStringAES(data) + "\"}";

        GamePhoDebug.Log(dataString);

        byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(dataString);

        WWW www = new WWW(crossPromotionURL + "/api/action", dataBytes, headers);

        float time = 0;
        bool timedOut = false;
        while (!www.isDone)
        {
            time += Time.deltaTime;
            yield return null;

            if (time > timeOut)
            {
                timedOut = true;
                break;
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// callback gets true only when the request finished within timeOut and had no error.
    /// </summary>
    public static IEnumerator SendEventToServer(string eventName, string target, float timeOut, System.Action<bool> callback)
    {
        string data = JsonUtility.ToJson(new CrossPromotionPostData(SystemInfo.deviceUniqueIdentifier, Application.platform.ToString(), Application.bundleIdentifier, UIScreenController.instance.SessionCount, eventName, target));
        string dataString = "{\"data\":\"" + GamePhoSecurity.EncryptStringAES(data) + "\"}";

        GamePhoDebug.Log(dataString);

        byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(dataString);

        WWW www = new WWW(crossPromotionURL + "/api/action", dataBytes, headers);

        float time = 0;
        bool timedOut = false;
        while (!www.isDone)
        {
            time += Time.deltaTime;
            yield return null;

            if (time > timeOut)
            {
                timedOut = true;
                break;
            }
        }

        callback(!timedOut && string.IsNullOrEmpty(www.error));
        www.Dispose();
    }
}
