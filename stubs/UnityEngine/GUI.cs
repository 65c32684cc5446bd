// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI. Nothing is drawn; the labels of the last frame are
// kept (Player.Labels).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScaleMode
    {
        StretchToFill = 0,
        ScaleToFit = 2,
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        internal static readonly List<string> s_Labels = new List<string>();

        public static Color color { get; set; } = Color.white;

        public static void Label(Rect position, string text, GUIStyle style) => s_Labels.Add(text);

        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }

    public sealed class Event
    {
    }
}
