// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent, GUISkin): nothing is drawn and no
// button is ever pressed; a text field gives back the text it was given.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
    }

    public class GUIContent
    {
        public string text { get; set; }
        public GUIContent(string text) { this.text = text; }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        static GUISkin guiSkin;
        /// <summary>
        /// An unset skin becomes a bare new GUISkin with default styles, not Unity's built-in skin.
        /// </summary>
        public static GUISkin skin { get { return guiSkin ?? (guiSkin = new GUISkin()); } set { guiSkin = value; } }
        public static bool Button(Rect position, string text) => false;
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        /// <summary>
        /// maxLength is ignored here, whereas Unity cuts longer text down to it.
        /// </summary>
        public static string TextField(Rect position, string text, int maxLength) => text;
    }

    public static class GUILayout
    {
        public static void Label(GUIContent content, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) => false;
    }
}
