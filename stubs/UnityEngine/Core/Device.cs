// Stand-in for the phone the Unity player runs on: Device (fed by the example and tests: keys, touches, pointer
// events, pause/resume/quit, screen; its language is the machine's locale, read at each launch), and the engine's
// Input, Touch, Screen, Application and SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Device
    {
        public static readonly List<string> OpenedUrls = new List<string>();
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage Language = Locale();
        public static RuntimePlatform Platform = RuntimePlatform.Android;
        public static bool Quitted;

        internal static readonly List<KeyCode> keyQueue = new List<KeyCode>();
        internal static readonly Queue<KeyValuePair<TouchPhase, Vector2>> touchQueue = new Queue<KeyValuePair<TouchPhase, Vector2>>();
        static PointerEventData pointer;

        // The language setting, as the locale variables give it (LC_ALL, then LC_MESSAGES, then LANG); English where none is set.
        static SystemLanguage Locale()
        {
            string locale = null;
            foreach (var name in new[] { "LC_ALL", "LC_MESSAGES", "LANG" })
                if (string.IsNullOrEmpty(locale)) locale = Environment.GetEnvironmentVariable(name);
            switch ((locale ?? "").Split('_', '.', '@')[0])
            {
                case "fr": return SystemLanguage.French;
                case "de": return SystemLanguage.German;
                case "ru": return SystemLanguage.Russian;
                case "es": return SystemLanguage.Spanish;
                case "tr": return SystemLanguage.Turkish;
                default: return SystemLanguage.English;
            }
        }

        public static void PressKey(KeyCode key) { lock (keyQueue) keyQueue.Add(key); }

        public static void TouchBegin(Vector2 screenPos) { lock (touchQueue) touchQueue.Enqueue(new KeyValuePair<TouchPhase, Vector2>(TouchPhase.Began, screenPos)); }
        public static void TouchMove(Vector2 screenPos) { lock (touchQueue) touchQueue.Enqueue(new KeyValuePair<TouchPhase, Vector2>(TouchPhase.Moved, screenPos)); }
        public static void TouchEnd(Vector2 screenPos) { lock (touchQueue) touchQueue.Enqueue(new KeyValuePair<TouchPhase, Vector2>(TouchPhase.Ended, screenPos)); }
        public static void Swipe(Vector2 from, Vector2 to, int frames)
        {
            frames = Math.Max(1, frames);
            TouchBegin(from); Engine.Frame();
            for (int i = 1; i < frames; i++) { TouchMove(Vector2.Lerp(from, to, (float)i / frames)); Engine.Frame(); }
            TouchEnd(to); Engine.Frame();
        }

        public static void SetScreen(int width, int height, float dpi) { Screen.w = width; Screen.h = height; Screen.d = dpi; }

        static PointerEventData Data(Vector2 pos)
        {
            if (pointer == null) pointer = new PointerEventData { pointerId = 0 };
            pointer.position = pos;
            return pointer;
        }

        public static void PointerDown(GameObject target, Vector2 pos)
        {
            var d = Data(pos);
            d.eligibleForClick = true; d.dragging = false;
            d.pointerPress = Send<IPointerDownHandler>(target, d, (h, e) => h.OnPointerDown(e), true) ?? Handler<IPointerClickHandler>(target);
            d.pointerDrag = Handler<IDragHandler>(target);
        }

        public static void PointerDrag(GameObject target, Vector2 pos)
        {
            var d = Data(pos);
            if (!d.dragging)
            {
                if (d.pointerDrag == null) d.pointerDrag = Handler<IDragHandler>(target);
                if (d.pointerDrag == null) return;
                d.dragging = true;
                if (d.pointerPress != d.pointerDrag) { d.eligibleForClick = false; }
            }
            if (d.pointerDrag != null) Send<IDragHandler>(d.pointerDrag, d, (h, e) => h.OnDrag(e), false);
        }

        public static void PointerUp(GameObject target, Vector2 pos)
        {
            var d = Data(pos);
            var press = d.pointerPress;
            if (press != null && d.eligibleForClick && press == Handler<IPointerClickHandler>(target))
                Send<IPointerClickHandler>(press, d, (h, e) => h.OnPointerClick(e), false);
            if (d.dragging && d.pointerDrag != null) Send<IEndDragHandler>(d.pointerDrag, d, (h, e) => h.OnEndDrag(e), false);
            d.dragging = false; d.pointerPress = null; d.pointerDrag = null; d.eligibleForClick = false;
        }

        public static void PointerEnter(GameObject target, Vector2 pos)
        {
            var d = Data(pos);
            for (var t = target.transform; t != null; t = t.parent)
                Send<IPointerEnterHandler>(t.gameObject, d, (h, e) => h.OnPointerEnter(e), false);
        }

        public static void Click(GameObject target)
        {
            Vector2 pos = target.transform.position;
            PointerDown(target, pos);
            PointerUp(target, pos);
        }

        static bool Takes<T>(Component c) where T : class
        {
            var b = c as Behaviour;
            return c is T && !c.destroyed && (b != null ? b.isActiveAndEnabled : c.gameObject.activeInHierarchy);
        }

        static GameObject Handler<T>(GameObject go) where T : class
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
                foreach (var c in t.gameObject.comps) if (Takes<T>(c)) return t.gameObject;
            return null;
        }

        // Sends the event to the components of the target (or, when bubbling, of the first parent that takes it).
        static GameObject Send<T>(GameObject target, PointerEventData d, Action<T, PointerEventData> call, bool bubble) where T : class
        {
            var go = bubble ? Handler<T>(target) : target;
            if (go == null || !Object.Alive(go)) return null;
            bool any = false;
            foreach (var c in go.comps.ToArray())
            {
                if (!Takes<T>(c)) continue;
                any = true;
                try { call(c as T, d); } catch (Exception e) { Debug.LogException(e); }
            }
            return any ? go : null;
        }

        public static void Pause() { Broadcast(m => m.Pause, true); }
        public static void Resume() { Broadcast(m => m.Pause, false); }
        public static void Quit() { if (Quitted) return; Quitted = true; Broadcast(m => m.Quit, null); }

        static void Broadcast(Func<Messages, System.Reflection.MethodInfo> pick, object arg)
        {
            foreach (var c in Engine.scripts.ToArray())
            {
                var m = pick(c.msgs);
                if (m == null || c.destroyed || !c.awoken || c.go == null || !c.go.activeInHierarchy) continue;
                if (arg == null) Engine.Send(c, m); else Engine.Send(c, m, arg);
            }
        }

        internal static void ResetAll()
        {
            lock (keyQueue) keyQueue.Clear();
            lock (touchQueue) touchQueue.Clear();
            pointer = null; Quitted = false;
            OpenedUrls.Clear();
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Language = Locale();
            Platform = RuntimePlatform.Android;
            SetScreen(1080, 1920, 420);
            Application.targetFrameRate = -1;
        }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), tapped = new HashSet<KeyCode>();
        static readonly bool[] mHeld = new bool[3], mDown = new bool[3], mUp = new bool[3];
        static readonly List<Touch> current = new List<Touch>();

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// touchCount is never above one, since BeginFrame keeps a single touch in current, unlike
        /// Unity, which reports every finger on the screen.
        /// </summary>
        public static int touchCount { get { return current.Count; } }
        public static Touch[] touches { get { return current.ToArray(); } }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && mHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && mDown[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && mUp[button]; }

        internal static void BeginFrame()
        {
            // A queued key reads as down in the frame it is taken and as up in the next, so no key
            // stays held, unlike Unity, where a key stays held for as long as it is pressed.
            foreach (var k in tapped) { held.Remove(k); up.Add(k); }
            tapped.Clear();
            lock (Device.keyQueue)
            {
                for (int i = 0; i < Device.keyQueue.Count; i++)
                {
                    var k = Device.keyQueue[i];
                    if (up.Contains(k) || down.Contains(k)) continue;
                    Device.keyQueue.RemoveAt(i--);
                    if (!held.Contains(k)) { down.Add(k); held.Add(k); }
                    tapped.Add(k);
                }
            }
            if (current.Count > 0)
            {
                var t = current[0];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) current.Clear();
                else { t.phase = TouchPhase.Stationary; current[0] = t; }
            }
            KeyValuePair<TouchPhase, Vector2> ev;
            lock (Device.touchQueue) { if (Device.touchQueue.Count == 0) return; ev = Device.touchQueue.Dequeue(); }
            var p = ev.Value;
            if (ev.Key == TouchPhase.Began || current.Count == 0)
            {
                current.Clear();
                current.Add(new Touch { position = p, phase = TouchPhase.Began });
                mHeld[0] = mDown[0] = true;
                if (ev.Key == TouchPhase.Began) { mousePosition = p; return; }
            }
            var c = current[0];
            c.position = p;
            c.phase = ev.Key == TouchPhase.Ended ? TouchPhase.Ended : (c.phase == TouchPhase.Began ? TouchPhase.Began : TouchPhase.Moved);
            current[0] = c;
            mousePosition = p;
            if (ev.Key == TouchPhase.Ended) { mHeld[0] = false; mUp[0] = true; }
        }

        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            for (int i = 0; i < 3; i++) mDown[i] = mUp[i] = false;
        }

        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); tapped.Clear(); current.Clear();
            for (int i = 0; i < 3; i++) mHeld[i] = mDown[i] = mUp[i] = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        internal static int w = 1080, h = 1920;
        internal static float d = 420;
        /// <summary>
        /// Width, height and dpi are the values last given to Device.SetScreen (1080 by 1920 at 420
        /// after a reset), unlike Unity, which reports the actual display.
        /// </summary>
        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static float dpi { get { return d; } }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1, IPhonePlayer = 8, Android = 11
    }

    public enum SystemLanguage
    {
        English = 10, French = 14, German = 15, Russian = 30, Spanish = 34, Turkish = 37
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // The folder comes from LANDIX_DATA or is .landix in the user's home, and it is
                // created on every read, unlike Unity, which gives a folder the platform defines.
                var p = Environment.GetEnvironmentVariable("LANDIX_DATA");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".landix");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        /// <summary>
        /// Always "1.0", unlike Unity, which returns the version set in the player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        /// <summary>
        /// A fixed identifier, unlike Unity, which returns the one set in the player settings.
        /// </summary>
        public static string bundleIdentifier { get { return "com.landix.game"; } }
        /// <summary>
        /// Reports Device.Platform (Android after a reset) whatever machine this runs on, unlike
        /// Unity, which reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return Device.Platform; } }
        public static SystemLanguage systemLanguage { get { return Device.Language; } }
        /// <summary>
        /// Whatever Device.Reachability was set to; nothing measures the network, unlike Unity.
        /// </summary>
        public static NetworkReachability internetReachability { get { return Device.Reachability; } }
        /// <summary>
        /// Only stored: frames are paced by Engine.FrameStep, unlike Unity, which uses this value
        /// to cap the frame rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url)
        {
            // Only prints the URL and records it in Device.OpenedUrls; nothing is opened, unlike
            // Unity, which hands the URL to the system.
            Console.Out.WriteLine("OpenURL: " + url);
            lock (Device.OpenedUrls) Device.OpenedUrls.Add(url);
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                // A random GUID kept in a device-id file under persistentDataPath, so removing
                // that file or changing LANDIX_DATA gives a new identifier, unlike Unity, which
                // takes it from the device.
                var f = Path.Combine(Application.persistentDataPath, "device-id");
                lock (typeof(SystemInfo))
                {
                    if (File.Exists(f)) { var s = File.ReadAllText(f).Trim(); if (s.Length > 0) return s; }
                    var id = Guid.NewGuid().ToString("N");
                    File.WriteAllText(f, id);
                    return id;
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class PointerEventData
    {
        public GameObject pointerDrag { get; set; }
        public GameObject pointerPress { get; set; }
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public bool dragging { get; set; }
    }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
