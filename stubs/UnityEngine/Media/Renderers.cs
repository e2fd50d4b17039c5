// Stand-in for the Unity engine's mesh and rendering components: Mesh, MeshFilter, Renderer, MeshRenderer, SpriteRenderer,
// Collider, MeshCollider, TextMesh (+ TextAnchor). Nothing is drawn; the state is kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0 }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector3[] norms = new Vector3[0];
        Vector2[] uv0 = new Vector2[0];
        Color32[] cols32;
        int[] tris = new int[0];

        public Bounds bounds { get; set; }

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
        bool Fits(int n, string what)
        {
            if (n == 0 || n == verts.Length) return true;
            Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            return false;
        }

        public Vector3[] vertices
        {
            get { return Copy(verts); }
            set
            {
                verts = Copy(value);
                if (norms.Length != verts.Length) norms = new Vector3[0];
                if (uv0.Length != verts.Length) uv0 = new Vector2[0];
                if (cols32 != null && cols32.Length != verts.Length) cols32 = null;
                RecalculateBounds();
            }
        }
        public int[] triangles
        {
            get { return Copy(tris); }
            set
            {
                var t = Copy(value);
                if (t.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
                foreach (int i in t) if (i < 0 || i >= verts.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + t.Length + ", VertexCount: " + verts.Length); return; }
                tris = t;
            }
        }
        public Vector2[] uv { get { return Copy(uv0); } set { if (Fits(value?.Length ?? 0, "uv")) uv0 = Copy(value); } }
        public Color32[] colors32
        {
            get { return Copy(cols32); }
            set { if (Fits(value?.Length ?? 0, "colors32")) cols32 = value == null || value.Length == 0 ? null : Copy(value); }
        }

        public void MarkDynamic() { }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            Vector3 lo = verts[0], hi = verts[0];
            foreach (var v in verts) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
            var b = new Bounds(); b.SetMinMax(lo, hi); bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = verts[tris[i]], b = verts[tris[i + 1]], c = verts[tris[i + 2]];
                Vector3 f = Vector3.Cross(b - a, c - a);
                n[tris[i]] += f; n[tris[i + 1]] += f; n[tris[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            norms = n;
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        public Mesh mesh { get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; } set { m_Mesh = value; } }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class MeshCollider : Collider { }

    public sealed class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_CharacterSize = 1f;
        public string text { get { return m_Text; } set { m_Text = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public float characterSize { get { return m_CharacterSize; } set { m_CharacterSize = value; } }
    }
}
