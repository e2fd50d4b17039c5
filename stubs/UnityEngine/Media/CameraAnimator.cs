// Stand-in for the Unity engine's Camera (main, orthographic size, background colour; nothing is drawn) and Animator
// (the state played on each layer is recorded; float parameters are taken and dropped).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        static Camera cached;

        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }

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
    }

    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<int, string> layersMap;
        [NonSerialized] Animator owner;

        // Runtime state belongs to this instance even when a clone copied the references.
        void Own()
        {
            if (owner == this && layersMap != null) return;
            owner = this;
            layersMap = new Dictionary<int, string>();
        }
        Dictionary<int, string> layers { get { Own(); return layersMap; } }

        public string GetPlayedState(int layer = 0) { string name; return layers.TryGetValue(layer, out name) ? name : null; }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (layer < 0) layer = 0;
            layers[layer] = stateName;
        }

        public void SetFloat(string name, float value) { }
    }
}
