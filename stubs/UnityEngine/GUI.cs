// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIContent, GUISkin, GUIStyle, Event, EventType): draws nothing; it keeps
// the controls drawn in the last frame (for `tree`), and a button pressed or a line typed by the player goes to the next one.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent();
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle(), label = new GUIStyle(), button = new GUIStyle(), textField = new GUIStyle(), window = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the box.
        /// </summary>
        public static void Box(Rect position, GUIContent content) { }

        public delegate void WindowFunction(int id);
        static List<string> drawing = new List<string>();
        static string window = "GUI", pressed, typed;

        /// <summary>The controls drawn in the last frame: "GUI/window/button", "GUI/window [label "text"]".</summary>
        public static List<string> drawn { get; private set; } = new List<string>();
        public static void Press(string path) { pressed = path; }
        public static void Type(string text) { typed = text; }

        internal static void Frame(System.Action onGUI)
        {
            Event.current = new Event();
            foreach (KeyCode k in System.Enum.GetValues(typeof(KeyCode)))
                if (k != KeyCode.None && Input.GetKeyDown(k)) Event.current = new Event { isKey = true, type = EventType.KeyDown, keyCode = k };
            drawing = new List<string>();
            // Calls onGUI once a frame with a single event, while Unity calls it again for each
            // event, such as layout and repaint.
            onGUI();
            drawn = drawing;
        }

        internal static bool Control(string kind, string text)
        {
            string path = window + "/" + text;
            for (int n = 2; drawing.Contains(path + " [button]"); n++) path = window + "/" + text + " " + n;
            drawing.Add(kind == "button" ? path + " [button]" : window + " [" + kind + " \"" + text + "\"]");
            if (kind != "button" || pressed != path) return false;
            pressed = null;
            return true;
        }

        internal static string Typed(string text)
        {
            if (typed != null) { text = typed; typed = null; }
            Control("textField", text);
            return text;
        }

        internal static void Window(string title, WindowFunction func, int id)
        {
            window = "GUI/" + title;
            func(id);
            window = "GUI";
        }

        public static bool Button(Rect position, string text) { return Control("button", text); }
        /// <summary>
        /// Does nothing in this stub, while Unity brings the window to the front.
        /// </summary>
        public static void FocusWindow(int id) { }
        public static void DragWindow() { }
    }

    public class GUILayoutOption { }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        /// <summary>
        /// Gives back the rect it was passed, unlike Unity, which returns the rect the layout gave
        /// the window.
        /// </summary>
        public static Rect Window(int id, Rect rect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { GUI.Window(text, func, id); return rect; }
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Control("label", text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Control("button", text); }
        public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Typed(text); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void Space(float pixels) { }
    }

    // A frame's event: a key's press, or the layout pass when no key was pressed.
    public enum EventType { Layout, KeyDown }

    public class Event
    {
        public static Event current = new Event();
        public bool isKey;
        public EventType type;
        public KeyCode keyCode;
    }
}
