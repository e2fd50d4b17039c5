// Stand-in for the Unity engine's immediate-mode GUI (GUI.Label records the labels drawn in the latest frame), GUIStyle
// and Gizmos (editor drawing: nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            name = other.name; alignment = other.alignment; fontSize = other.fontSize; fontStyle = other.fontStyle;
            wordWrap = other.wordWrap; richText = other.richText; clipping = other.clipping;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }
        public static GUIStyle none => new GUIStyle();
        public string name { get; set; } = "";
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
        public bool clipping { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        static int labelFrame = -1;
        public static readonly List<string> Labels = new List<string>();
        public static string LastLabel;
        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }
        public static bool changed { get; set; }

        public static void Label(Rect position, string text) => Label(position, text, null);
        public static void Label(Rect position, string text, GUIStyle style)
        {
            lock (Labels)
            {
                if (labelFrame != Engine.FrameCount) { Labels.Clear(); labelFrame = Engine.FrameCount; }
                Labels.Add(text ?? "");
                LastLabel = text;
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
