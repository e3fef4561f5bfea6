// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// Immediate-mode GUI: OnGUI runs only when a host or test sends it; these keep the styles, windows draw their contents,
// and a button answers "pressed" once when Engine.GuiClick names it.
namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize; wordWrap = other.wordWrap; stretchHeight = other.stretchHeight;
            stretchWidth = other.stretchWidth; alignment = other.alignment;
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
        }

        public int fontSize { get; set; }
        public bool wordWrap { get; set; }
        public bool stretchHeight { get; set; }
        public bool stretchWidth { get; set; }
        public TextAnchor alignment { get; set; }
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle textArea { get; set; } = new GUIStyle();
        public GUIStyle textField { get; set; } = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static GUISkin skin { get; set; } = new GUISkin();

        public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text) { func(id); return clientRect; }
    }

    public static class GUILayout
    {
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { if (text != Headless.Engine.GuiClick) return false; Headless.Engine.GuiClick = null; return true; }
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return text; }
    }
}
