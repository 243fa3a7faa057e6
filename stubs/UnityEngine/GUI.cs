// A stand-in for the Unity engine's immediate-mode GUI (GUI, GUIStyle, GUIContent, GUISkin,
// GUIUtility), written from what the project's scripts call. It draws nothing: during Repaint it
// records what was drawn (Host.Screen); during input events its controls answer the event.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Controls of OnGUI. Rects are in the current group's coordinates.
    /// </summary>
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static Color color = Color.white;
        public static bool enabled = true;
        public static int depth;
        public static GUISkin skin = new GUISkin();

        internal static List<Drawn> drawn = new List<Drawn>();
        internal static bool modalShown;
        internal static int keyboardControl;
        static bool repaint, modalNow, inModal;
        static readonly List<KeyValuePair<Vector2, Rect>> groups = new List<KeyValuePair<Vector2, Rect>>();
        static readonly List<Action> windows = new List<Action>();
        static int controlId;
        static Vector2? pressAt;

        internal static void Reset()
        {
            drawn = new List<Drawn>();
            modalShown = modalNow = false;
            pressAt = null;
            keyboardControl = 0;
            skin = new GUISkin();
        }

        internal static void BeginPass(Event e)
        {
            Event.current = e;
            e.rawType = e.type;
            repaint = e.type == EventType.Repaint;
            if (repaint) drawn = new List<Drawn>();
            modalShown = modalNow;
            modalNow = false;
            windows.Clear();
        }

        /// <summary>Resets the GUI state for one script's OnGUI; its controls are numbered from key on.</summary>
        internal static void BeginScript(int scriptDepth, int key)
        {
            controlId = key << 8;
            color = Color.white;
            enabled = true;
            depth = scriptDepth;
            groups.Clear();
            groups.Add(new KeyValuePair<Vector2, Rect>(Vector2.zero, new Rect(0, 0, Screen.width, Screen.height)));
        }

        /// <summary>Modal windows are drawn over the scripts' GUI.</summary>
        internal static void EndPass()
        {
            foreach (var window in windows.ToArray()) window();
            inModal = false;
            if (Event.current.rawType == EventType.MouseUp) pressAt = null;
        }

        internal static Vector2 ToLocal(Vector2 screenPoint)
        {
            return screenPoint - (groups.Count > 0 ? groups[groups.Count - 1].Key : Vector2.zero);
        }

        /// <summary>r on screen, clipped to the current group.</summary>
        static Rect ToScreen(Rect r)
        {
            var g = groups[groups.Count - 1];
            float x = Math.Max(r.x + g.Key.x, g.Value.x), y = Math.Max(r.y + g.Key.y, g.Value.y);
            float right = Math.Min(r.x + g.Key.x + r.width, g.Value.x + g.Value.width), bottom = Math.Min(r.y + g.Key.y + r.height, g.Value.y + g.Value.height);
            return new Rect(x, y, Math.Max(0, right - x), Math.Max(0, bottom - y));
        }

        static bool Inside(Rect r, Vector2 screenPoint)
        {
            var s = ToScreen(r);
            return screenPoint.x >= s.x && screenPoint.y >= s.y && screenPoint.x < s.x + s.width && screenPoint.y < s.y + s.height;
        }

        /// <summary>Whether a control at r takes the current event of this type; a modal window takes all.</summary>
        static bool Hit(Rect r, EventType type)
        {
            var e = Event.current;
            return e.type == type && enabled && (!modalShown || inModal) && Inside(r, e.screenPosition);
        }

        static void Record(string kind, Rect r, string text)
        {
            var s = ToScreen(r);
            if (repaint && s.width > 0 && s.height > 0) drawn.Add(new Drawn { Kind = kind, Text = text ?? string.Empty, Rect = s });
        }

        /// <summary>The text, or when it is empty the name of the style's background.</summary>
        static void Record(string kind, Rect r, string text, GUIStyle style)
        {
            Record(kind, r, string.IsNullOrEmpty(text) && style.normal.background != null ? style.normal.background.name : text);
        }

        public static void Label(Rect position, string text, GUIStyle style) { Record("label", position, text, style); }

        public static bool Button(Rect position, string text) { return Button(position, text, skin.button); }

        /// <summary>True on a release inside the button after a press that began on it.</summary>
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            var e = Event.current;
            Record("button", position, text, style);
            if (Hit(position, EventType.MouseDown))
            {
                pressAt = e.screenPosition;
                e.Use();
            }
            else if (Hit(position, EventType.MouseUp) && pressAt.HasValue && Inside(position, pressAt.Value))
            {
                e.Use();
                return true;
            }
            return false;
        }

        public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
            if (image != null) Record("texture", position, image.name);
        }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { DrawTexture(position, image); }

        public static string TextField(Rect position, string text) { return Edit(position, text, skin.textField, false); }

        public static string TextArea(Rect position, string text) { return Edit(position, text, skin.textArea, true); }

        /// <summary>A click focuses the field; typed characters then edit its text.</summary>
        static string Edit(Rect position, string text, GUIStyle style, bool multiline)
        {
            int id = ++controlId;
            var e = Event.current;
            text = text ?? string.Empty;
            if (Hit(position, EventType.MouseDown))
            {
                keyboardControl = id;
                e.Use();
            }
            else if (e.type == EventType.KeyDown && keyboardControl == id && enabled && (!modalShown || inModal))
            {
                if (e.keyCode == KeyCode.Backspace) text = text.Substring(0, Math.Max(0, text.Length - 1));
                else if (e.character >= ' ' || multiline && e.character == '\n') text += e.character;
                e.Use();
            }
            Record("field", position, text);
            return text;
        }

        public static void BeginGroup(Rect position)
        {
            var offset = groups[groups.Count - 1].Key + new Vector2(position.x, position.y);
            groups.Add(new KeyValuePair<Vector2, Rect>(offset, ToScreen(position)));
        }

        public static void EndGroup()
        {
            if (groups.Count > 1) groups.RemoveAt(groups.Count - 1);
        }

        public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text) { return ModalWindow(id, clientRect, func, text, skin.window); }

        /// <summary>The window takes the input from all other controls from the next pass on.</summary>
        public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            modalNow = true;
            int key = (controlId >> 8) * 31 + id + 1;
            windows.Add(() =>
            {
                BeginScript(depth, key);
                inModal = true;
                Record("window", clientRect, text, style);
                BeginGroup(clientRect);
                try
                {
                    func(id);
                }
                catch (Exception e)
                {
                    Host.LogException(e);
                }
            });
            return clientRect;
        }
    }

    /// <summary>
    /// Input state of the GUI.
    /// </summary>
    public static class GUIUtility
    {
        public static bool hasModalWindow { get { return GUI.modalShown; } }
    }

    /// <summary>
    /// How a control looks; only the background's name and the text matter to what is recorded.
    /// </summary>
    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;

        public static GUIStyle none { get { return new GUIStyle(); } }

        /// <summary>Plain measure: the longest line's characters times the font size (14 if unset).</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            int size = fontSize > 0 ? fontSize : 14, longest = 0;
            var lines = content.text.Split('\n');
            foreach (var line in lines) longest = Math.Max(longest, line.Length);
            return new Vector2(longest * size, lines.Length * size);
        }
    }

    /// <summary>
    /// A style's look in its normal state.
    /// </summary>
    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    /// <summary>
    /// The text of a control, for measuring.
    /// </summary>
    public class GUIContent
    {
        public string text;

        public GUIContent(string text) { this.text = text ?? string.Empty; }
    }

    /// <summary>
    /// The default styles and font.
    /// </summary>
    public class GUISkin : Object
    {
        public Font font;
        public GUIStyle button = new GUIStyle(), textField = new GUIStyle(), textArea = new GUIStyle(), window = new GUIStyle();
    }

    public enum ScaleMode { StretchToFill, ScaleAndCrop }

    public enum TextAnchor { UpperCenter, MiddleLeft, MiddleCenter, MiddleRight, LowerCenter }

    public enum FontStyle { Bold, BoldAndItalic }
}
