// Stand-in for the Unity engine's mesh and rendering components: Mesh, MeshFilter, Renderer, MeshRenderer, SpriteRenderer,
// Material, Shader, Collider, MeshCollider, TextMesh (+ TextAnchor, TextAlignment, FontStyle). Nothing is drawn; the state is kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector3[] norms = new Vector3[0];
        Vector2[] uv0 = new Vector2[0];
        Color[] cols;
        Color32[] cols32;
        int[] tris = new int[0];

        public bool isDynamic { get; private set; }
        public Bounds bounds { get; set; }
        public int vertexCount => verts.Length;
        public int subMeshCount => 1;
        public bool isReadable => true;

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
                if (cols != null && cols.Length != verts.Length) cols = null;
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
        public Vector3[] normals { get { return Copy(norms); } set { if (Fits(value?.Length ?? 0, "normals")) norms = Copy(value); } }
        public Vector2[] uv { get { return Copy(uv0); } set { if (Fits(value?.Length ?? 0, "uv")) uv0 = Copy(value); } }
        public Color[] colors
        {
            get
            {
                if (cols != null) return Copy(cols);
                if (cols32 == null) return new Color[0];
                var r = new Color[cols32.Length]; for (int i = 0; i < r.Length; i++) r[i] = cols32[i]; return r;
            }
            set { if (Fits(value?.Length ?? 0, "colors")) { cols = value == null || value.Length == 0 ? null : Copy(value); cols32 = null; } }
        }
        public Color32[] colors32
        {
            get
            {
                if (cols32 != null) return Copy(cols32);
                if (cols == null) return new Color32[0];
                var r = new Color32[cols.Length]; for (int i = 0; i < r.Length; i++) r[i] = cols[i]; return r;
            }
            set { if (Fits(value?.Length ?? 0, "colors32")) { cols32 = value == null || value.Length == 0 ? null : Copy(value); cols = null; } }
        }

        public void MarkDynamic() { isDynamic = true; }

        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            verts = new Vector3[0]; norms = new Vector3[0]; uv0 = new Vector2[0];
            cols = null; cols32 = null; tris = new int[0]; bounds = new Bounds();
        }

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
        // The stand-in keeps one mesh per filter: mesh and sharedMesh name the same object.
        public Mesh mesh { get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; } set { m_Mesh = value; } }
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (found)
            {
                Shader s;
                if (found.TryGetValue(name, out s) && s != null) return s;
                s = new Shader { name = name };
                found[name] = s;
                return s;
            }
        }
        public static int PropertyToID(string name) => Animator.StringToHash(name);
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colorsByName = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> texturesByName = new Dictionary<string, Texture>();
        readonly Dictionary<string, float> floatsByName = new Dictionary<string, float>();

        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            foreach (var kv in source.colorsByName) colorsByName[kv.Key] = kv.Value;
            foreach (var kv in source.texturesByName) texturesByName[kv.Key] = kv.Value;
            foreach (var kv in source.floatsByName) floatsByName[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string name, Color value) => colorsByName[name] = value;
        public Color GetColor(string name) { Color c; return colorsByName.TryGetValue(name, out c) ? c : (name == "_Color" ? Color.white : Color.clear); }
        public void SetTexture(string name, Texture value) => texturesByName[name] = value;
        public Texture GetTexture(string name) { Texture t; return texturesByName.TryGetValue(name, out t) ? t : null; }
        public void SetFloat(string name, float value) => floatsByName[name] = value;
        public float GetFloat(string name) { float f; return floatsByName.TryGetValue(name, out f) ? f : 0f; }
        public void SetInt(string name, int value) => floatsByName[name] = value;
        public int GetInt(string name) => (int)GetFloat(name);
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        [NonSerialized] bool instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public int sortingLayerID { get; set; }

        public Material sharedMaterial
        {
            get { return m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; instanced = false; }
        }
        public Material[] sharedMaterials { get { return (Material[])(m_Materials ?? new Material[0]).Clone(); } set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); instanced = false; } }

        // As in Unity, reading material gives this renderer its own copy of the shared material.
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; instanced = true; }
        }
        public Material[] materials { get { Instance(); return sharedMaterials; } set { sharedMaterials = value; instanced = true; } }
        void Instance()
        {
            if (instanced || m_Materials == null) return;
            var copy = new Material[m_Materials.Length];
            for (int i = 0; i < copy.Length; i++)
                copy[i] = m_Materials[i] == null ? null : new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
            m_Materials = copy;
            instanced = true;
        }
    }

    public class MeshRenderer : Renderer { }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX, m_FlipY;
        [SerializeField] Vector2 m_Size;
        [SerializeField] SpriteDrawMode m_DrawMode;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; if (value != null) m_Size = value.bounds.size; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
        public bool flipY { get { return m_FlipY; } set { m_FlipY = value; } }
        public SpriteDrawMode drawMode { get { return m_DrawMode; } set { m_DrawMode = value; } }
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;
        [SerializeField] bool m_Convex;
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
        public bool convex { get { return m_Convex; } set { m_Convex = value; } }
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] int m_FontSize;
        [SerializeField] FontStyle m_FontStyle;
        [SerializeField] float m_CharacterSize = 1f, m_LineSpacing = 1f, m_TabSize = 4f, m_OffsetZ;
        [SerializeField] bool m_RichText = true;
        [SerializeField] TextAnchor m_Anchor = TextAnchor.UpperLeft;
        [SerializeField] TextAlignment m_Alignment = TextAlignment.Left;
        public string text { get { return m_Text; } set { m_Text = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
        public float characterSize { get { return m_CharacterSize; } set { m_CharacterSize = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
        public float tabSize { get { return m_TabSize; } set { m_TabSize = value; } }
        public float offsetZ { get { return m_OffsetZ; } set { m_OffsetZ = value; } }
        public bool richText { get { return m_RichText; } set { m_RichText = value; } }
        public TextAnchor anchor { get { return m_Anchor; } set { m_Anchor = value; } }
        public TextAlignment alignment { get { return m_Alignment; } set { m_Alignment = value; } }
    }
}
