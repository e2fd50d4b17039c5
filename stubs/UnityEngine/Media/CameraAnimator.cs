// Stand-in for the Unity engine's Camera (main, orthographic/perspective screen <-> world math from Screen size and the
// transform; Render draws nothing) and Animator (parameters are stored; the state played on each layer is recorded).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        static Camera cached;

        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f, m_FieldOfView = 60f, m_NearClip = 0.3f, m_FarClip = 1000f, m_Depth;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] RenderTexture m_TargetTexture;
        [SerializeField] Rect m_Rect = new Rect(0, 0, 1, 1);

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float nearClipPlane { get { return m_NearClip; } set { m_NearClip = value; } }
        public float farClipPlane { get { return m_FarClip; } set { m_FarClip = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        [NonSerialized] int renders;
        public int renderCount => renders;

        [NonSerialized] float aspectValue;
        [NonSerialized] bool aspectSet;
        public float aspect { get { return aspectSet ? aspectValue : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } set { aspectValue = value; aspectSet = true; } }
        public void ResetAspect() { aspectSet = false; }
        public int pixelWidth => (int)((targetTexture != null ? targetTexture.width : Screen.width) * rect.width);
        public int pixelHeight => (int)((targetTexture != null ? targetTexture.height : Screen.height) * rect.height);
        public Rect pixelRect => new Rect(0, 0, pixelWidth, pixelHeight);

        static bool Usable(Camera c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        // The first enabled camera of an active object tagged "MainCamera" (or, failing that, the first enabled active camera).
        public static Camera main
        {
            get
            {
                if (Usable(cached) && cached.gameObject.tag == "MainCamera") return cached;
                Camera any = null;
                foreach (var go in Engine.AllObjects)
                {
                    if (go == null) continue;
                    var c = go.GetComponent<Camera>();
                    if (!Usable(c)) continue;
                    if (go.tag == "MainCamera") { cached = c; return c; }
                    if (any == null) any = c;
                }
                return any;
            }
        }

        public void Render() { renders++; }

        float HalfHeightAt(float d) => orthographic ? orthographicSize : d * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float hh = HalfHeightAt(v.z);
            var local = new Vector3((v.x * 2f - 1f) * hh * aspect, (v.y * 2f - 1f) * hh, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float hh = HalfHeightAt(local.z);
            if (hh == 0) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (hh * aspect) * 0.5f + 0.5f, local.y / hh * 0.5f + 0.5f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(pixelWidth > 0 ? p.x / pixelWidth : 0, pixelHeight > 0 ? p.y / pixelHeight : 0, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
    }

    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        struct Played { public string name; public float start, time; }
        [NonSerialized] Dictionary<int, Played> layersMap;
        [NonSerialized] Dictionary<int, float> floatsMap;
        [NonSerialized] Dictionary<int, int> intsMap;
        [NonSerialized] Dictionary<int, bool> boolsMap;
        [NonSerialized] List<string> played;
        [NonSerialized] Animator owner;
        [SerializeField] float m_Speed = 1f;
        [SerializeField] bool m_ApplyRootMotion;
        [SerializeField] RuntimeAnimatorController m_Controller;
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        // Runtime state belongs to this instance even when a clone copied the references.
        void Own()
        {
            if (owner == this && layersMap != null) return;
            owner = this;
            layersMap = new Dictionary<int, Played>(); floatsMap = new Dictionary<int, float>(); intsMap = new Dictionary<int, int>();
            boolsMap = new Dictionary<int, bool>(); played = new List<string>();
        }
        Dictionary<int, Played> layers { get { Own(); return layersMap; } }
        Dictionary<int, float> floats { get { Own(); return floatsMap; } }
        Dictionary<int, int> ints { get { Own(); return intsMap; } }
        Dictionary<int, bool> bools { get { Own(); return boolsMap; } }

        public List<string> playedStates { get { Own(); return played; } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public bool applyRootMotion { get { return m_ApplyRootMotion; } set { m_ApplyRootMotion = value; } }
        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }
        public int layerCount => Math.Max(1, MaxLayer() + 1);
        int MaxLayer() { int m = 0; foreach (var k in layers.Keys) if (k > m) m = k; return m; }

        public string GetPlayedState(int layer = 0) { Played p; return layers.TryGetValue(layer, out p) ? p.name : null; }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (layer < 0) layer = 0;
            if (float.IsNegativeInfinity(normalizedTime)) normalizedTime = 0f;
            layers[layer] = new Played { name = stateName, start = normalizedTime, time = Time.time };
            playedStates.Add(stateName);
        }
        public void Play(int stateNameHash) => Play(NameOf(stateNameHash));
        public void Play(int stateNameHash, int layer) => Play(NameOf(stateNameHash), layer);
        public void Play(int stateNameHash, int layer, float normalizedTime) => Play(NameOf(stateNameHash), layer, normalizedTime);

        static string NameOf(int hash) { lock (names) { string n; return names.TryGetValue(hash, out n) ? n : hash.ToString(); } }

        public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) { float v; return floats.TryGetValue(id, out v) ? v : 0f; }
        public void SetInteger(string name, int value) => ints[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) { int v; return ints.TryGetValue(id, out v) ? v : 0; }
        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) { bool v; return bools.TryGetValue(id, out v) && v; }

        public void Rebind() { layers.Clear(); floats.Clear(); ints.Clear(); bools.Clear(); }
        public void Update(float deltaTime) { }

        static uint[] crcTable;
        // Unity hashes names with CRC-32.
        public static int StringToHash(string name)
        {
            if (crcTable == null)
            {
                var t = new uint[256];
                for (uint i = 0; i < 256; i++) { uint c = i; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[i] = c; }
                crcTable = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            int h = (int)(crc ^ 0xFFFFFFFFu);
            lock (names) names[h] = name;
            return h;
        }
    }
}
