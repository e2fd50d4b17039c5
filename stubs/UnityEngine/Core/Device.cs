// Stand-in for the phone the Unity player runs on: Device (fed by the example and tests: keys, touches, pointer
// events, pause/resume/quit, screen), and the engine's Input, Touch, Screen, Application and SystemInfo.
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
        public static SystemLanguage Language = SystemLanguage.English;
        public static RuntimePlatform Platform = RuntimePlatform.Android;
        public static bool Paused, Quitted;

        internal static readonly List<KeyValuePair<KeyCode, int>> keyQueue = new List<KeyValuePair<KeyCode, int>>(); // 0 press, 1 hold, 2 release
        internal static readonly Queue<KeyValuePair<TouchPhase, Vector2>> touchQueue = new Queue<KeyValuePair<TouchPhase, Vector2>>();
        static PointerEventData pointer;

        public static void PressKey(KeyCode key) { lock (keyQueue) keyQueue.Add(new KeyValuePair<KeyCode, int>(key, 0)); }
        public static void HoldKey(KeyCode key) { lock (keyQueue) keyQueue.Add(new KeyValuePair<KeyCode, int>(key, 1)); }
        public static void ReleaseKey(KeyCode key) { lock (keyQueue) keyQueue.Add(new KeyValuePair<KeyCode, int>(key, 2)); }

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
            if (pointer == null) pointer = new PointerEventData(EventSystem.current) { pointerId = 0, position = pos };
            pointer.delta = pos - pointer.position;
            pointer.position = pos;
            pointer.Reset();
            return pointer;
        }

        public static void PointerDown(GameObject target, Vector2 pos)
        {
            var d = Data(pos);
            d.pressPosition = pos; d.delta = Vector2.zero; d.eligibleForClick = true; d.dragging = false;
            d.rawPointerPress = target; d.clickTime = Time.unscaledTime; d.button = PointerEventData.InputButton.Left;
            d.pointerPress = Send<IPointerDownHandler>(target, d, (h, e) => h.OnPointerDown(e), true) ?? Handler<IPointerClickHandler>(target);
            d.pointerDrag = Handler<IDragHandler>(target);
            if (d.pointerDrag != null) Send<IInitializePotentialDragHandler>(d.pointerDrag, d, (h, e) => h.OnInitializePotentialDrag(e), false);
        }

        public static void PointerDrag(GameObject target, Vector2 pos)
        {
            var d = Data(pos);
            if (!d.dragging)
            {
                if (d.pointerDrag == null) d.pointerDrag = Handler<IDragHandler>(target);
                if (d.pointerDrag == null) return;
                Send<IBeginDragHandler>(d.pointerDrag, d, (h, e) => h.OnBeginDrag(e), false);
                d.dragging = true;
                if (d.pointerPress != d.pointerDrag) { d.eligibleForClick = false; }
            }
            if (d.pointerDrag != null) Send<IDragHandler>(d.pointerDrag, d, (h, e) => h.OnDrag(e), false);
        }

        public static void PointerUp(GameObject target, Vector2 pos)
        {
            var d = Data(pos);
            var press = d.pointerPress;
            if (press != null) Send<IPointerUpHandler>(press, d, (h, e) => h.OnPointerUp(e), false);
            if (press != null && d.eligibleForClick && press == Handler<IPointerClickHandler>(target))
            {
                d.clickCount++;
                Send<IPointerClickHandler>(press, d, (h, e) => h.OnPointerClick(e), false);
            }
            if (d.dragging && d.pointerDrag != null) Send<IEndDragHandler>(d.pointerDrag, d, (h, e) => h.OnEndDrag(e), false);
            d.dragging = false; d.pointerPress = null; d.rawPointerPress = null; d.pointerDrag = null; d.eligibleForClick = false;
        }

        public static void PointerEnter(GameObject target, Vector2 pos)
        {
            var d = Data(pos);
            d.pointerEnter = target;
            for (var t = target.transform; t != null; t = t.parent)
            {
                if (!d.hovered.Contains(t.gameObject)) d.hovered.Add(t.gameObject);
                Send<IPointerEnterHandler>(t.gameObject, d, (h, e) => h.OnPointerEnter(e), false);
            }
        }

        public static void PointerExit(GameObject target, Vector2 pos)
        {
            var d = Data(pos);
            for (var t = target.transform; t != null; t = t.parent)
            {
                d.hovered.Remove(t.gameObject);
                Send<IPointerExitHandler>(t.gameObject, d, (h, e) => h.OnPointerExit(e), false);
            }
            if (d.pointerEnter == target) d.pointerEnter = null;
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

        public static void Pause() { Paused = true; Broadcast(m => m.Focus, false); Broadcast(m => m.Pause, true); }
        public static void Resume() { Paused = false; Broadcast(m => m.Pause, false); Broadcast(m => m.Focus, true); }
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
            pointer = null; Paused = Quitted = false;
            OpenedUrls.Clear();
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Language = SystemLanguage.English;
            Platform = RuntimePlatform.Android;
            SetScreen(1080, 1920, 420);
            Application.targetFrameRate = -1;
        }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get { return position; } }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get { return TouchType.Direct; } }
        public float pressure { get { return 1f; } }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), tapped = new HashSet<KeyCode>();
        static readonly bool[] mHeld = new bool[3], mDown = new bool[3], mUp = new bool[3];
        static readonly List<Touch> current = new List<Touch>();

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get { return true; } }
        public static bool mousePresent { get { return false; } }
        public static bool anyKey { get { return held.Count > 0 || mHeld[0]; } }
        public static bool anyKeyDown { get { return down.Count > 0 || mDown[0]; } }
        public static int touchCount { get { return current.Count; } }
        public static Touch[] touches { get { return current.ToArray(); } }
        public static Touch GetTouch(int index) { return current[index]; }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && mHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && mDown[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && mUp[button]; }
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }

        internal static void BeginFrame()
        {
            foreach (var k in tapped) { held.Remove(k); up.Add(k); }
            tapped.Clear();
            lock (Device.keyQueue)
            {
                for (int i = 0; i < Device.keyQueue.Count; i++)
                {
                    var e = Device.keyQueue[i];
                    if (up.Contains(e.Key) || down.Contains(e.Key)) continue;
                    Device.keyQueue.RemoveAt(i--);
                    if (e.Value == 2) { if (held.Remove(e.Key)) up.Add(e.Key); continue; }
                    if (!held.Contains(e.Key)) { down.Add(e.Key); held.Add(e.Key); }
                    if (e.Value == 0) tapped.Add(e.Key);
                }
            }
            if (current.Count > 0)
            {
                var t = current[0];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) current.Clear();
                else { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; current[0] = t; }
            }
            KeyValuePair<TouchPhase, Vector2> ev;
            lock (Device.touchQueue) { if (Device.touchQueue.Count == 0) return; ev = Device.touchQueue.Dequeue(); }
            var p = ev.Value;
            if (ev.Key == TouchPhase.Began || current.Count == 0)
            {
                current.Clear();
                current.Add(new Touch { fingerId = 0, position = p, phase = TouchPhase.Began, tapCount = 1, deltaTime = Time.deltaTime });
                mHeld[0] = mDown[0] = true;
                if (ev.Key == TouchPhase.Began) { mousePosition = p; return; }
            }
            var c = current[0];
            c.deltaPosition = p - c.position; c.position = p; c.deltaTime = Time.deltaTime;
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

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Screen
    {
        internal static int w = 1080, h = 1920;
        internal static float d = 420;
        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static float dpi { get { return d; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; } = -2;
        public static bool fullScreen { get; set; } = true;
        public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; fullScreen = fullscreen; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
        ChineseTraditional = 41, Unknown = 42
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("LANDIX_DATA");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".landix");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string temporaryCachePath { get { var p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }
        public static string version { get { return "1.0"; } }
        public static string bundleIdentifier { get { return "com.landix.game"; } }
        public static string identifier { get { return "com.landix.game"; } }
        public static string productName { get { return "Landix"; } }
        public static string companyName { get { return "Landix"; } }
        public static string unityVersion { get { return "2017.4.0f1"; } }
        public static RuntimePlatform platform { get { return Device.Platform; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return !Device.Paused; } }
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get { return Device.Language; } }
        public static NetworkReachability internetReachability { get { return Device.Reachability; } }
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("OpenURL: " + url);
            lock (Device.OpenedUrls) Device.OpenedUrls.Add(url);
        }
        public static void Quit() { Device.Quit(); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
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
        public static string deviceModel { get { return "Landix Phone"; } }
        public static string deviceName { get { return "landix"; } }
        public static string operatingSystem { get { return "Android OS 10 / API-29"; } }
        public static int systemMemorySize { get { return 4096; } }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
        public bool IsDestroyed() { return destroyed; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem cur;
        public static EventSystem current { get { return Object.Alive(cur) ? cur : null; } set { cur = value; } }
        public GameObject currentSelectedGameObject { get; private set; }
        public GameObject firstSelectedGameObject { get; set; }
        public int pixelDragThreshold { get; set; } = 10;
        public bool sendNavigationEvents { get; set; } = true;
        protected override void OnEnable() { if (current == null) cur = this; }
        protected override void OnDisable() { if (cur == this) cur = null; }
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
        public bool IsPointerOverGameObject() { return false; }
        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual void Reset() { m_Used = false; }
        public virtual void Use() { m_Used = true; }
        public virtual bool used { get { return m_Used; } }
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem system;
        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }
        public GameObject selectedObject { get { return system != null ? system.currentSelectedGameObject : null; } set { if (system != null) system.SetSelectedGameObject(value); } }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public enum FramePressState { Pressed, Released, PressedAndReleased, NotChanged }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        GameObject press;
        public GameObject pointerPress { get { return press; } set { if (press != value) { lastPress = press; press = value; } } }
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public bool dragging { get; set; }
        public InputButton button { get; set; }
        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
        public bool IsScrolling() { return scrollDelta.sqrMagnitude > 0f; }
        public override string ToString() { return "PointerEventData(id " + pointerId + ", position " + position + ", delta " + delta + ", dragging " + dragging + ")"; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
}
