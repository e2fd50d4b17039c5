// Stand-in helper for the outside libraries (DOTween, MEC, share sheet, store): runs their per-frame work
// on UnityEngine.Engine.OnUpdate, hooking it again lazily after Engine.Reset has cleared it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landix.Outside
{
    internal static class OutsideFrame
    {
        static readonly object gate = new object();
        static readonly List<Action> ticks = new List<Action>();
        static readonly List<Action> nextFrame = new List<Action>();
        static int lastFrame = -1;
        public static event Action Cleared; // raised when Engine.Reset is noticed, so the libraries drop their state

        // Adds a per-frame ticker (once) and makes sure the hook is in place.
        public static void Tick(Action tick)
        {
            lock (gate) { Check(); if (!ticks.Contains(tick)) ticks.Add(tick); }
        }

        // Runs an action once, on the next frame's update.
        public static void Later(Action action)
        {
            lock (gate) { Check(); nextFrame.Add(action); }
        }

        static void Check()
        {
            if (Engine.FrameCount < lastFrame) // Engine.Reset happened: drop stale work
            {
                nextFrame.Clear(); ticks.Clear();
                if (Cleared != null) Cleared();
            }
            lastFrame = Engine.FrameCount;
            Engine.OnUpdate -= Run;
            Engine.OnUpdate += Run;
        }

        static void Run()
        {
            Action[] now, once;
            lock (gate) { lastFrame = Engine.FrameCount; now = ticks.ToArray(); once = nextFrame.ToArray(); nextFrame.Clear(); }
            foreach (Action a in once) a();
            foreach (Action a in now) a();
        }
    }
}
