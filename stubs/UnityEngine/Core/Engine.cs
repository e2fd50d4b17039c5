// Stand-in for the Unity engine's player loop: the frame (Start/Update/coroutines/LateUpdate/end of frame/destroys),
// the life-cycle messages, Time, coroutines and yield instructions, and SceneManager (scene 0 rebuilt by a builder).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FrameStep = 1f / 30f;
        public static bool RealTime;
        public static int FrameCount { get; private set; }
        public static event Action OnUpdate;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> scripts = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Coroutine> endOfFrame = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static Action sceneBuilder;
        internal static bool sceneLoadPending, quiet;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double nextTick = -1;

        public static IEnumerable<GameObject> AllObjects { get { return objects.FindAll(g => !g.destroyed); } }
        public static void RegisterScene(Action build) { sceneBuilder = build; }

        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds - FrameStep * 0.01f;
            do Frame(); while (Time.unscaledTime < end);
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!done())
            {
                if (Time.unscaledTime >= end) return done();
                Frame();
            }
            return true;
        }

        public static void Frame()
        {
            if (RealTime)
            {
                double now = clock.Elapsed.TotalSeconds;
                if (nextTick < 0 || now - nextTick > 1) nextTick = now;
                else if (nextTick > now) Thread.Sleep((int)((nextTick - now) * 1000));
                nextTick += FrameStep;
            }
            FrameCount++;
            Time.Advance(FrameStep);
            Input.BeginFrame();
            RunStarts();
            Each(m => m.Update);
            StepCoroutines();
            if (OnUpdate != null)
                foreach (Action a in OnUpdate.GetInvocationList()) Guard(a);
            RunStarts();
            Each(m => m.LateUpdate);
            // End-of-frame coroutines resume here, before OnGUI, unlike Unity, which resumes them
            // only after all cameras and GUI have been rendered.
            var eof = endOfFrame; endOfFrame = new List<Coroutine>();
            foreach (var c in eof) if (!c.done) c.Run();
            // OnGUI gets one call per frame here with no GUI event, unlike Unity, which calls it
            // once for each GUI event, so several times per frame.
            Each(m => m.OnGUI);
            ProcessDestroys();
            if (sceneLoadPending) LoadScene();
            scripts.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done);
            Input.EndFrame();
        }

        static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        static bool Live(Component c) { return !c.destroyed && c.enabledCalled && c.go != null && !c.go.destroyed; }

        static void Each(Func<Messages, MethodInfo> pick)
        {
            foreach (var c in scripts.ToArray())
            {
                var m = pick(c.msgs);
                if (m != null && c.started && Live(c)) Send(c, m);
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (var c in scripts.ToArray())
                {
                    if (c.started || !Live(c)) continue;
                    c.started = any = true;
                    if (c.msgs.Start == null) continue;
                    if (c.msgs.Start.ReturnType == typeof(IEnumerator))
                    {
                        IEnumerator e = null;
                        try { e = (IEnumerator)c.msgs.Start.Invoke(c, null); } catch (TargetInvocationException x) { Log(x.InnerException ?? x); }
                        if (e != null) ((MonoBehaviour)c).StartCoroutine(e);
                    }
                    else Send(c, c.msgs.Start);
                }
                if (!any) return;
            }
        }

        static void StepCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.wait == null || FrameCount <= c.yieldFrame) continue;
                bool go;
                try { go = c.wait(); } catch (Exception e) { Log(e); c.Finish(); continue; }
                if (go) { c.wait = null; c.Run(); }
            }
        }

        internal static void Log(Exception e) { if (!quiet) Debug.LogException(e); }

        internal static void Send(Component c, MethodInfo m, params object[] args)
        {
            try { m.Invoke(c, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Log(e.InnerException ?? e); }
            catch (Exception e) { Log(e); }
        }

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static void Track(Component c)
        {
            c.msgs = Messages.For(c.GetType());
            if (c.msgs.any) scripts.Add(c);
        }

        // Brings each component of the hierarchy in line with its active/enabled state: Awake, OnEnable, OnDisable.
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var c in go.comps.ToArray()) if (c.go == go) RefreshComponent(c);
            foreach (var ch in go.tr.children.ToArray()) Refresh(ch.go);
        }

        internal static void RefreshComponent(Component c)
        {
            var go = c.go;
            if (go == null || c.destroyed || go.destroyed) return;
            bool active = go.activeInHierarchy && !c.dying;
            if (active && !c.awoken)
            {
                c.awoken = true;
                if (c.msgs != null && c.msgs.Awake != null) Send(c, c.msgs.Awake);
                if (c.destroyed) return;
                active = go.activeInHierarchy && !c.dying;
            }
            var b = c as Behaviour;
            bool want = active && (b == null || b.on);
            if (!active) { var mb = c as MonoBehaviour; if (mb != null && mb.routines.Count > 0) mb.StopAllCoroutines(); }
            if (want == c.enabledCalled) return;
            c.enabledCalled = want;
            if (c.msgs == null) return;
            var m = want ? c.msgs.OnEnable : c.msgs.OnDisable;
            if (m != null) Send(c, m);
        }

        internal static void QueueDestroy(Object o, float at) { destroyQueue.Add(new KeyValuePair<Object, float>(o, at)); }

        static void ProcessDestroys()
        {
            for (int pass = 0; pass < 10 && destroyQueue.Count > 0; pass++)
            {
                var due = destroyQueue.FindAll(p => p.Value <= Time.time);
                if (due.Count == 0) return;
                destroyQueue.RemoveAll(p => p.Value <= Time.time);
                foreach (var p in due) Kill(p.Key);
            }
        }

        // Destroys now: OnDisable and OnDestroy (children too), then the object reads as null.
        internal static void Kill(Object o)
        {
            if (!Object.Alive(o)) return;
            var go = o as GameObject;
            var comp = o as Component;
            if (comp is Transform) go = comp.go;
            else if (comp != null)
            {
                comp.dying = true;
                RefreshComponent(comp);
                if (comp.awoken && comp.msgs != null && comp.msgs.OnDestroy != null) Send(comp, comp.msgs.OnDestroy);
                var mb = comp as MonoBehaviour;
                if (mb != null) mb.StopAllCoroutines();
                comp.destroyed = true;
                if (comp.go != null) comp.go.comps.Remove(comp);
                return;
            }
            if (go == null) { o.destroyed = true; return; }
            if (go.destroyed || go.dying) return;
            go.dying = true;
            Refresh(go);
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (var g in all)
                foreach (var c in g.comps.ToArray())
                {
                    if (c.awoken && c.msgs != null && c.msgs.OnDestroy != null) Send(c, c.msgs.OnDestroy);
                    var mb = c as MonoBehaviour;
                    if (mb != null) mb.StopAllCoroutines();
                }
            foreach (var g in all)
            {
                foreach (var c in g.comps) c.destroyed = true;
                g.destroyed = true;
                objects.Remove(g);
            }
            if (go.tr.parentT != null) go.tr.parentT.children.Remove(go.tr);
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var ch in go.tr.children.ToArray()) Collect(ch.go, into);
        }

        static void LoadScene()
        {
            sceneLoadPending = false;
            foreach (var g in objects.ToArray()) if (!g.destroyed && g.tr.parentT == null && !g.keep) Kill(g);
            destroyQueue.Clear();
            if (sceneBuilder != null) Guard(sceneBuilder);
        }

        public static void Reset()
        {
            quiet = true;
            try
            {
                foreach (var g in objects.ToArray()) if (!g.destroyed && g.tr.parentT == null) Kill(g);
                foreach (var g in objects.ToArray()) Kill(g);
            }
            finally { quiet = false; }
            objects.Clear(); scripts.Clear(); coroutines.Clear(); endOfFrame.Clear(); destroyQueue.Clear();
            sceneBuilder = null; sceneLoadPending = false; OnUpdate = null;
            FrameCount = 0; nextTick = -1;
            Time.ResetAll();
            Input.Reset();
            Device.ResetAll();
            Debug.ErrorCount = 0;
            PlayerPrefs.Reload();
            Resources.UnloadUnusedAssets();
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// realtimeSinceStartup moves by the same fixed step as game time, so
        /// WaitForSecondsRealtime counts frames times Engine.FrameStep, unlike Unity, which reads
        /// the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }

        internal static void Advance(float step)
        {
            // deltaTime is always the step passed in and there is no time scale, unlike Unity,
            // which measures the time the last frame took.
            deltaTime = step;
            time += deltaTime; unscaledTime += step; realtimeSinceStartup += step;
        }
        internal static void ResetAll()
        {
            time = deltaTime = unscaledTime = realtimeSinceStartup = 0f;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> done;   // null: done at once
        public bool isDone { get { return done == null || done(); } }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1f;
                return false;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal Func<bool> wait;
        internal int yieldFrame;
        internal Coroutine child;
        readonly List<Coroutine> waiters = new List<Coroutine>();
        static readonly Func<bool> always = () => true;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!Object.Alive(owner) || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (Object.Alive(owner) ? owner.name : "null") + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            owner.routines.Add(c);
            Engine.coroutines.Add(c);
            c.Run();
            return c;
        }

        internal void Stop()
        {
            if (done) return;
            done = true; wait = null;
            owner.routines.Remove(this);
            if (child != null) child.Stop();
        }

        internal void Finish()
        {
            if (done) return;
            Stop();
            foreach (var w in waiters.ToArray()) if (!w.done) w.Run();
            waiters.Clear();
        }

        internal void Run()
        {
            for (int guard = 0; guard < 100000 && !done; guard++)
            {
                object y;
                try
                {
                    if (!routine.MoveNext()) { Finish(); return; }
                    y = routine.Current;
                }
                catch (Exception e) { Engine.Log(e); Finish(); return; }
                if (done) return;
                if (!Prepare(y)) return;
            }
        }

        // Sets up the wait for a yielded value; true means go on at once.
        bool Prepare(object y)
        {
            yieldFrame = Engine.FrameCount;
            child = null;
            if (y == null || y.GetType().IsPrimitive) { wait = always; return false; }
            if (y is WaitForEndOfFrame) { Engine.endOfFrame.Add(this); return false; }
            var ws = y as WaitForSeconds;
            if (ws != null) { float t = Time.time + ws.seconds; wait = () => Time.time >= t; return false; }
            var co = y as Coroutine;
            if (co != null) { if (co.done) return true; co.waiters.Add(this); return false; }
            var cy = y as CustomYieldInstruction;
            if (cy != null) { if (!cy.keepWaiting) return true; wait = () => !cy.keepWaiting; return false; }
            var ao = y as AsyncOperation;
            if (ao != null) { wait = () => ao.isDone; return false; }
            var en = y as IEnumerator;
            if (en != null)
            {
                var sub = new Coroutine { owner = owner, routine = en };
                owner.routines.Add(sub); Engine.coroutines.Add(sub);
                child = sub;
                sub.Run();
                if (sub.done) { child = null; return true; }
                sub.waiters.Add(this);
                return false;
            }
            wait = always;
            return false;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The build index is ignored: the frame only rebuilds the one scene registered with
        /// Engine.RegisterScene, unlike Unity, which loads the scene with that index.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.sceneLoadPending = true; }
    }
}
