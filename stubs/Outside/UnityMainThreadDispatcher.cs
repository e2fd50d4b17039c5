// Stand-in for UnityMainThreadDispatcher (the community helper the game uses): socket threads queue work with
// Instance().Enqueue(...); the queue is drained in Update on the main thread.
using System;
using System.Collections.Concurrent;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
    private static readonly object gate = new object();
    private static UnityMainThreadDispatcher instance;
    private static UnityMainThreadDispatcher detached;

    public static bool Exists() { return instance != null; }

    // Socket threads call this too, so the scene object is never made here: it is made on the main thread at the
    // next frame's update step (Engine.OnUpdate), and until then work goes into the same queue through a
    // detached dispatcher. Hooked again on every call in case Engine.Reset cleared the hook.
    public static UnityMainThreadDispatcher Instance()
    {
        var current = instance;
        if (current != null) return current;
        Engine.OnUpdate -= CreateOnMainThread;
        Engine.OnUpdate += CreateOnMainThread;
        lock (gate)
        {
            if (detached == null) detached = new UnityMainThreadDispatcher();
            return detached;
        }
    }

    private static void CreateOnMainThread()
    {
        Engine.OnUpdate -= CreateOnMainThread;
        if (instance == null) new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
    }

    public void Enqueue(Action action)
    {
        if (action != null) queue.Enqueue(action);
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    private void Update()
    {
        if (instance != this) return;
        int n = queue.Count;
        Action a;
        while (n-- > 0 && queue.TryDequeue(out a)) a();
    }

    private void OnDestroy()
    {
        // Engine.Reset (or a destroy) ends this dispatcher; work queued for the old scene goes with it.
        if (instance == this) { instance = null; queue.Clear(); }
    }
}
