// Stand-in for the Unity engine's Object, GameObject, Component, Behaviour and MonoBehaviour: the object model,
// Instantiate (hierarchy clone with reference remapping), deferred Destroy and "destroyed equals null".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int id = Interlocked.Increment(ref lastId);
        internal string objName = "";
        internal bool destroyed;

        public string name
        {
            get { var c = this as Component; return c != null && c.go != null ? c.go.objName : objName; }
            set { var c = this as Component; if (c != null && c.go != null) c.go.objName = value ?? ""; else objName = value ?? ""; }
        }
        public int GetInstanceID() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return id; }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }

        internal Object Copy() { var o = (Object)MemberwiseClone(); o.id = Interlocked.Increment(ref lastId); o.destroyed = false; return o; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, position, rotation); }

        public static void Destroy(Object obj) { if (Alive(obj)) Engine.QueueDestroy(obj, Time.time); }
        public static void DestroyImmediate(Object obj) { Engine.Kill(obj); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Engine.Kill(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target is Component ? ((Component)target).go : null);
            if (go != null) go.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { var all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in Engine.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.comps) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool self = true, keep, dying;
        string tagValue = "Untagged";

        [ThreadStatic] internal static GameObject building;

        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            tr = (Transform)Make(rect ? typeof(RectTransform) : typeof(Transform));
            comps.Add(tr);
            Engine.Register(this);
            if (components != null)
                foreach (var t in components) if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }
        internal GameObject(bool bare) { Engine.Register(this); }

        Component Make(Type t)
        {
            var prev = building; building = this;
            try { var c = (Component)Activator.CreateInstance(t, true); c.go = this; return c; }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { building = prev; }
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return self; } }
        public bool activeInHierarchy { get { return self && !dying && (tr == null || tr.parentT == null || tr.parentT.go.activeInHierarchy); } }
        public string tag { get { return tagValue; } set { tagValue = value ?? "Untagged"; } }
        public void SetActive(bool value) { if (self == value || destroyed) return; self = value; Engine.Refresh(this); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            if (destroyed) return null;
            if (t == typeof(Transform)) return tr;
            if (t == typeof(RectTransform)) return tr as RectTransform ?? ToRect();
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var req = rc.m_Type0;
                if (req != null && !req.IsAbstract && !req.IsInterface && GetComponent(req) == null) AddComponent(req);
            }
            var c = Make(t);
            comps.Add(c);
            Engine.Track(c);
            Engine.RefreshComponent(c);
            return c;
        }

        RectTransform ToRect()
        {
            var rt = (RectTransform)Make(typeof(RectTransform));
            var old = tr;
            rt.parentT = old.parentT; rt.children = old.children;
            rt.localPosition = old.localPosition; rt.localRotation = old.lr; rt.localScale = old.ls;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            foreach (var ch in rt.children) ch.parentT = rt;
            comps[comps.IndexOf(old)] = rt;
            tr = rt; old.destroyed = true;
            return rt;
        }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T && !c.destroyed) return (T)(object)c; return default(T); }
        public Component GetComponent(Type t) { foreach (var c in comps) if (!c.destroyed && t.IsInstanceOfType(c)) return c; return null; }
    }

    public class Component : Object
    {
        internal GameObject go = GameObject.building;
        internal bool awoken, started, enabledCalled, dying;
        internal Messages msgs;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go != null ? go.tr : null; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool on = true;
        public bool enabled { get { return on; } set { if (on == value) return; on = value; Engine.RefreshComponent(this); } }
        public bool isActiveAndEnabled { get { return on && go != null && !dying && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> routines = new List<Coroutine>();

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine); }
        public void StopAllCoroutines() { foreach (var c in routines.ToArray()) c.Stop(); routines.Clear(); }
    }

    // Per-type message methods found by reflection (any visibility, declared on the type or its bases).
    internal sealed class Messages
    {
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnGUI, Pause, Quit;
        public bool any;
        static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();

        public static Messages For(Type t)
        {
            lock (cache)
            {
                Messages m;
                if (cache.TryGetValue(t, out m)) return m;
                m = new Messages
                {
                    Awake = FindMethod(t, "Awake", 0), OnEnable = FindMethod(t, "OnEnable", 0), Start = FindMethod(t, "Start", 0),
                    Update = FindMethod(t, "Update", 0), LateUpdate = FindMethod(t, "LateUpdate", 0),
                    OnDisable = FindMethod(t, "OnDisable", 0), OnDestroy = FindMethod(t, "OnDestroy", 0), OnGUI = FindMethod(t, "OnGUI", 0),
                    Pause = FindMethod(t, "OnApplicationPause", 1), Quit = FindMethod(t, "OnApplicationQuit", 0),
                };
                m.any = typeof(MonoBehaviour).IsAssignableFrom(t) || m.Awake != null || m.Update != null || m.OnEnable != null || m.Start != null;
                cache[t] = m;
                return m;
            }
        }

        internal static MethodInfo FindMethod(Type t, string name, int argc)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) return m;
            return null;
        }
    }

    // Instantiate: clones a GameObject hierarchy (or a plain Object) and remaps references that point inside it.
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> core = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject) };

        public static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original is Component ? ((Component)original).go : null);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (srcGo == null) { var o = original.Copy(); RemapFields(o, map, 0); o.name = original.name + "(Clone)"; return o; }
            var made = new List<GameObject>();
            var root = Tree(srcGo, map, made);
            foreach (var go in made) foreach (var c in go.comps) RemapFields(c, map, 0);
            root.name = srcGo.name + "(Clone)";
            var rt = root.tr;
            var src = srcGo.tr;
            if (parent != null) { parent.children.Add(rt); rt.parentT = parent; }
            if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
            else if (parent == null) { rt.position = src.position; rt.rotation = src.rotation; }
            foreach (var go in made) foreach (var c in go.comps) Engine.Track(c);
            Engine.Refresh(root);
            return (Object)map[original];
        }

        static GameObject Tree(GameObject src, Dictionary<object, object> map, List<GameObject> made)
        {
            var go = new GameObject(true);
            go.name = src.name; go.tag = src.tag; go.self = src.self;
            map[src] = go; made.Add(go);
            foreach (var c in src.comps)
            {
                if (c.destroyed) continue;
                var cc = (Component)c.Copy();
                cc.go = go; cc.awoken = cc.started = cc.enabledCalled = cc.dying = false;
                var mb = cc as MonoBehaviour;
                if (mb != null) mb.routines = new List<Coroutine>();
                if (c == src.tr) { go.tr = (Transform)cc; go.tr.children = new List<Transform>(); go.tr.parentT = null; }
                go.comps.Add(cc);
                map[c] = cc;
            }
            foreach (var ch in src.tr.children)
            {
                if (ch.go.destroyed) continue;
                var g = Tree(ch.go, map, made);
                g.tr.parentT = go.tr; go.tr.children.Add(g.tr);
            }
            return go;
        }

        static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                FieldInfo[] f;
                if (fieldCache.TryGetValue(type, out f)) return f;
                var l = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    if (!core.Contains(t))
                        foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (!fi.FieldType.IsPrimitive && !fi.FieldType.IsEnum && fi.FieldType != typeof(string)) l.Add(fi);
                return fieldCache[type] = l.ToArray();
            }
        }

        static void RemapFields(object target, Dictionary<object, object> map, int depth)
        {
            foreach (var f in Fields(target.GetType()))
            {
                var v = f.GetValue(target);
                var nv = CopyValue(v, map, depth);
                if (!ReferenceEquals(v, nv)) f.SetValue(target, nv);
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string) return v;
            object m;
            if (v is Object) return map.TryGetValue(v, out m) ? m : v;
            var d = v as Delegate;
            if (d != null) return RemapDelegate(d, map);
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsPointer || depth > 8) return v;
            if (t.IsValueType) { if (!IsSerializable(t)) return v; var box = v; RemapFields(box, map, depth + 1); return box; }
            var arr = v as Array;
            if (arr != null)
            {
                if (arr.Rank != 1) return arr.Clone();
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.Namespace == "System.Collections.Generic")
            {
                if (t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var nl = (IList)Activator.CreateInstance(t);
                    foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                    return nl;
                }
                foreach (var ctor in t.GetConstructors())
                {
                    var ps = ctor.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsInterface && ps[0].ParameterType.IsInstanceOfType(v)
                        && ps[0].ParameterType.Name.StartsWith("IEnumerable")) return ctor.Invoke(new[] { v });
                }
                return v;
            }
            var cfi = t.GetMethod("CloneForInstantiate", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (cfi != null) { var c = cfi.Invoke(v, null); if (c != null) RemapFields(c, map, depth + 1); return c; }
            if (IsSerializable(t))
            {
                var c = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
                RemapFields(c, map, depth + 1);
                return c;
            }
            return v;
        }

        static bool IsSerializable(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            var list = d.GetInvocationList();
            if (list.Length > 1)
            {
                Delegate r = null;
                foreach (var x in list) r = Delegate.Combine(r, RemapDelegate(x, map));
                return r;
            }
            object nt;
            if (d.Target is Object && map.TryGetValue(d.Target, out nt))
                return Delegate.CreateDelegate(d.GetType(), nt, d.Method, false) ?? d;
            return d;
        }
    }
}
