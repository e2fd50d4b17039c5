// The maker's helpers: debug output switched by Values.debugEnabled (set in Values.Awake), HTTP codes.
using UnityEngine;

public static class GamePhoDebug
{
    public static bool enabled;

    public static void Log(object message)
    {
        if (enabled)
        {
            Debug.Log(message);
        }
    }

    public static void LogError(object message)
    {
        if (enabled)
        {
            Debug.LogError(message);
        }
    }
}

namespace GamePho
{
    public class HandleRequest
    {
        public enum HTTPStatusCodes
        {
            Forbidden = 403
        }
    }
}

namespace GamePho.UI
{
}
