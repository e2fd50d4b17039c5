// Stand-in for More Effective Coroutines (MovementEffects.Timing): IEnumerator<float> coroutines stepped once
// a frame; a yielded value is the local time to resume at (0 or any past time = next frame).
using System;
using System.Collections.Generic;
using Landix.Outside;
using UnityEngine;

namespace MovementEffects
{
    public static class Timing
    {
        sealed class Running { public IEnumerator<float> co; public float resumeAt; }

        static readonly List<Running> running = new List<Running>();
        static float localTime;
        static bool cleanHooked;

        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine)
        {
            if (!cleanHooked) { cleanHooked = true; OutsideFrame.Cleared += () => { running.Clear(); localTime = 0f; }; }
            OutsideFrame.Tick(Update); // before adding: a noticed Engine.Reset clears the list
            Running r = new Running { co = coroutine };
            if (Advance(r)) running.Add(r); // the first step runs at once, as MEC does
            return coroutine;
        }

        static bool Advance(Running r)
        {
            try
            {
                if (!r.co.MoveNext()) return false;
                r.resumeAt = r.co.Current;
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("Timing: coroutine stopped by an exception: " + e);
                return false;
            }
        }

        static void Update()
        {
            localTime += Time.deltaTime;
            foreach (Running r in running.ToArray())
                if (localTime >= r.resumeAt && !Advance(r)) running.Remove(r);
        }
    }
}
