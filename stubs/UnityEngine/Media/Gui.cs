// Stand-in for the Unity engine's immediate-mode GUI (GUI.Label records the labels drawn in the latest frame), GUIStyle
// and Gizmos (editor drawing: nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        static int labelFrame = -1;
        public static readonly List<string> Labels = new List<string>();

        public static void Label(Rect position, string text, GUIStyle style)
        {
            lock (Labels)
            {
                if (labelFrame != Engine.FrameCount) { Labels.Clear(); labelFrame = Engine.FrameCount; }
                Labels.Add(text ?? "");
            }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
