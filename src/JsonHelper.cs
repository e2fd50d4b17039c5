/*
 * Converts lists to and from JSON with Unity's JsonUtility by wrapping them in a serializable
 * object, since JsonUtility rejects bare top-level arrays.
 */
using System.Collections.Generic;
using UnityEngine;

public class JsonHelper
{
    public static List<T> GetList<T>(string json)
    {
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
        return wrapper.list;
    }

    public static string ToJson<T>(List<T> _list)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.list = _list;
        return JsonUtility.ToJson(wrapper);
    }

    [System.Serializable]
    private class Wrapper<T>
    {
        public List<T> list;
    }
}
