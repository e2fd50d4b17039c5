// Stand-in for DOTween (DG.Tweening): tweens of floats, colours' alpha, scale and anchored position that
// advance every frame by Time.deltaTime, with eases, loops (Restart/Yoyo), OnComplete and DOKill by target.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using Landix.Outside;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo }
    public enum Ease { Linear, OutQuad }

    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad; // DOTween's default ease
        internal TweenCallback onComplete;
        internal bool started, killed;

        internal abstract void Begin();
        internal abstract void Apply(float eased);

        static float Eval(Ease e, float t)
        {
            return e == Ease.Linear ? t : -t * (t - 2f); // OutQuad
        }

        // Moves the tween on by dt; returns true when it has finished.
        internal bool Step(float dt)
        {
            if (!started) { started = true; Begin(); }
            elapsed += dt;
            bool done = duration <= 0f;
            int loop = 0;
            float t = 1f;
            if (!done)
            {
                loop = (int)(elapsed / duration);
                t = (elapsed - loop * duration) / duration;
                if (loops >= 0 && loop >= loops) { done = true; loop = Math.Max(loops, 1) - 1; t = 1f; }
            }
            bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
            Apply(Eval(ease, back ? 1f - t : t));
            return done;
        }

        internal void Finish()
        {
            if (killed) return;
            killed = true;
            if (onComplete != null) onComplete();
        }

        internal bool TargetGone { get { return target is UnityEngine.Object o && o == null; } }
    }

    public abstract class Tweener : Tween { }

    internal sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly T end;
        T start;

        public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter; this.setter = setter; this.end = end; this.duration = duration; this.lerp = lerp;
        }

        internal override void Begin() { start = getter(); }
        internal override void Apply(float e) { setter(lerp(start, end, e)); }
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static bool cleanHooked;

        public static void Init()
        {
            if (!cleanHooked) { cleanHooked = true; OutsideFrame.Cleared += () => active.Clear(); }
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new ValueTweener<float>(getter, setter, endValue, duration, Lerp), null);
        }

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return To(() => getter().a, a => { Color c = getter(); c.a = a; setter(c); }, endValue, duration);
        }

        internal static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        internal static Tweener Add(Tweener t, object target)
        {
            Init();
            OutsideFrame.Tick(Update); // before adding: a noticed Engine.Reset clears the list
            t.target = target;
            active.Add(t);
            return t;
        }

        internal static int Kill(object target)
        {
            int n = 0;
            foreach (Tween t in active.ToArray())
            {
                if (t.killed || !ReferenceEquals(t.target, target)) continue;
                n++;
                t.killed = true;
            }
            active.RemoveAll(t => t.killed);
            return n;
        }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in active.ToArray())
            {
                if (t.killed) continue;
                if (t.TargetGone) { t.killed = true; continue; }
                bool done;
                try { done = t.Step(dt); }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: tween killed, its target or getter/setter failed: " + e.Message);
                    t.killed = true; continue;
                }
                if (done) t.Finish();
            }
            active.RemoveAll(t => t.killed);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<Vector3>(() => target.localScale, v => target.localScale = v,
                new Vector3(endValue, endValue, endValue), duration,
                (a, b, t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t)), target);
        }

        // No caller asks to complete (complete = true): the tweens are only killed.
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target); }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, endValue, duration, true);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, endValue, duration, false);
        }

        // No caller snaps (snapping = true).
        static Tweener Axis(RectTransform rt, float endValue, float duration, bool x)
        {
            DOGetter<float> get = () => x ? rt.anchoredPosition.x : rt.anchoredPosition.y;
            DOSetter<float> set = v =>
            {
                Vector2 p = rt.anchoredPosition;
                if (x) p.x = v; else p.y = v;
                rt.anchoredPosition = p;
            };
            return DOTween.Add(new ValueTweener<float>(get, set, endValue, duration, DOTween.Lerp), rt);
        }
    }
}
