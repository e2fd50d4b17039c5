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

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, false, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, false, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, false, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, position, rotation); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (Alive(obj)) Engine.QueueDestroy(obj, Time.time + Math.Max(0f, t)); }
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
        int layerValue;
        string tagValue = "Untagged";

        [ThreadStatic] internal static GameObject building;

        public GameObject() : this("New Game Object") { }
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
        public bool isStatic { get; set; }
        public int layer { get { return layerValue; } set { layerValue = value; } }
        public string tag { get { return tagValue; } set { tagValue = value ?? "Untagged"; } }
        public bool CompareTag(string t) { return tagValue == t; }
        public void SetActive(bool value) { if (self == value || destroyed) return; self = value; Engine.Refresh(this); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            if (destroyed) return null;
            if (t == typeof(Transform)) return tr;
            if (t == typeof(RectTransform)) return tr as RectTransform ?? ToRect();
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract && !req.IsInterface && GetComponent(req) == null) AddComponent(req);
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
        public Component GetComponent(string type) { foreach (var c in comps) if (!c.destroyed && c.GetType().Name == type) return c; return null; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { var l = new List<T>(); Collect(l, false, true, false); return l.ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); Collect(results, false, true, false); }
        public Component[] GetComponents(Type t) { return Array.FindAll(comps.ToArray(), c => !c.destroyed && t.IsInstanceOfType(c)); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, true, includeInactive, true); return l.Count > 0 ? l[0] : default(T); }
        public Component GetComponentInChildren(Type t) { return GetComponentInChildren(t, false); }
        public Component GetComponentInChildren(Type t, bool includeInactive) { var a = GetComponentsInChildren(t, includeInactive); return a.Length > 0 ? a[0] : null; }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, true, includeInactive, false); return l.ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); Collect(results, true, includeInactive, false); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return Array.FindAll(GetComponentsInChildren<Component>(includeInactive), c => t.IsInstanceOfType(c)); }
        public T GetComponentInParent<T>() { for (var t = tr; t != null; t = t.parentT) { var c = t.go.GetComponent<T>(); if (c != null) return c; } return default(T); }
        public Component GetComponentInParent(Type type) { for (var t = tr; t != null; t = t.parentT) { var c = t.go.GetComponent(type); if (c != null) return c; } return null; }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            for (var t = tr; t != null; t = t.parentT) if (includeInactive || t.go.activeInHierarchy) t.go.Collect(l, false, true, false);
            return l.ToArray();
        }

        bool Collect<T>(List<T> into, bool deep, bool includeInactive, bool first)
        {
            if (!includeInactive && !activeInHierarchy) return false;
            foreach (var c in comps) if (c is T && !c.destroyed) { into.Add((T)(object)c); if (first) return true; }
            if (deep) foreach (var ch in tr.children.ToArray()) if (ch.go.Collect(into, true, includeInactive, first) && first) return true;
            return false;
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            var parts = name.Trim('/').Split('/');
            foreach (var go in Engine.objects.ToArray())
            {
                if (go.destroyed || go.objName != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                var t = go.tr;
                int i = parts.Length - 2;
                for (; i >= 0 && t.parentT != null && t.parentT.go.objName == parts[i]; i--) t = t.parentT;
                if (i < 0 && (!name.StartsWith("/") || t.parentT == null)) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { var a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.FindAll(g => !g.destroyed && g.activeInHierarchy && g.tagValue == tag).ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go = GameObject.building;
        internal bool awoken, started, enabledCalled, dying;
        internal Messages msgs;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go != null ? go.tr : null; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) { return go.CompareTag(t); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type t) { return go.GetComponent(t); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return go.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { go.GetComponents(results); }
        public Component[] GetComponents(Type t) { return go.GetComponents(t); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type t) { return go.GetComponentInChildren(t); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { go.GetComponentsInChildren(includeInactive, results); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type t) { return go.GetComponentInParent(t); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return go.GetComponentsInParent<T>(includeInactive); }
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
        internal List<Engine.Invocation> invokes = new List<Engine.Invocation>();

        public bool useGUILayout { get; set; } = true;
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? Messages.FindMethod(GetType(), methodName, 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var args = m.GetParameters().Length == 0 ? null : new[] { value };
            return Coroutine.Start(this, (IEnumerator)m.Invoke(this, args), methodName);
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in routines.ToArray()) if (c.routine == routine) c.Stop(); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(string methodName) { foreach (var c in routines.ToArray()) if (c.method == methodName) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in routines.ToArray()) c.Stop(); routines.Clear(); }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            var inv = new Engine.Invocation { owner = this, name = methodName, at = Time.time + time, repeat = repeatRate };
            invokes.Add(inv); Engine.invocations.Add(inv);
        }
        public void CancelInvoke() { foreach (var i in invokes) i.cancelled = true; invokes.Clear(); }
        public void CancelInvoke(string methodName) { foreach (var i in invokes) if (i.name == methodName) i.cancelled = true; invokes.RemoveAll(i => i.cancelled); }
        public bool IsInvoking() { return invokes.Exists(i => !i.cancelled); }
        public bool IsInvoking(string methodName) { return invokes.Exists(i => !i.cancelled && i.name == methodName); }
    }

    // Per-type message methods found by reflection (any visibility, declared on the type or its bases).
    internal sealed class Messages
    {
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnGUI, Pause, Focus, Quit;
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
                    Update = FindMethod(t, "Update", 0), LateUpdate = FindMethod(t, "LateUpdate", 0), FixedUpdate = FindMethod(t, "FixedUpdate", 0),
                    OnDisable = FindMethod(t, "OnDisable", 0), OnDestroy = FindMethod(t, "OnDestroy", 0), OnGUI = FindMethod(t, "OnGUI", 0),
                    Pause = FindMethod(t, "OnApplicationPause", 1), Focus = FindMethod(t, "OnApplicationFocus", 1), Quit = FindMethod(t, "OnApplicationQuit", 0),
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

        public static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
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
            else if (parent == null || worldStays) { rt.position = src.position; rt.rotation = src.rotation; }
            foreach (var go in made) foreach (var c in go.comps) Engine.Track(c);
            Engine.Refresh(root);
            return (Object)map[original];
        }

        static GameObject Tree(GameObject src, Dictionary<object, object> map, List<GameObject> made)
        {
            var go = new GameObject(true);
            go.name = src.name; go.tag = src.tag; go.layer = src.layer; go.self = src.self;
            map[src] = go; made.Add(go);
            foreach (var c in src.comps)
            {
                if (c.destroyed) continue;
                var cc = (Component)c.Copy();
                cc.go = go; cc.awoken = cc.started = cc.enabledCalled = cc.dying = false;
                var mb = cc as MonoBehaviour;
                if (mb != null) { mb.routines = new List<Coroutine>(); mb.invokes = new List<Engine.Invocation>(); }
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
