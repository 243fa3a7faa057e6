// A stand-in for the Unity engine's input (Input, Event, EventType, KeyCode), written from what
// the project's scripts call. The host queues presses, moves, releases, keys and typed text;
// each frame takes what was queued.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The mouse (one button, as a finger) in this frame. mousePosition has y up.
    /// </summary>
    public static class Input
    {
        static readonly List<Event> queued = new List<Event>();
        internal static readonly List<Event> events = new List<Event>();
        internal static Vector2 mouse;
        static Vector2 lastDownAt;
        static bool held, down, up;
        static float lastDownTime;
        static int clicks;

        public static Vector3 mousePosition { get { return new Vector3(mouse.x, Screen.height - mouse.y, 0); } }

        public static bool GetMouseButton(int button) { return button == 0 && held; }

        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }

        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

        internal static void Queue(EventType type, float x, float y, KeyCode key = KeyCode.None, char character = '\0')
        {
            queued.Add(new Event { type = type, screenPosition = new Vector2(x, y), keyCode = key, character = character });
        }

        internal static void Reset()
        {
            queued.Clear();
            events.Clear();
            held = down = up = false;
            mouse = Vector2.zero;
            lastDownTime = -1;
        }

        /// <summary>Takes the queued input into this frame's state and events; a move while pressed is a drag.</summary>
        internal static void BeginFrame()
        {
            events.Clear();
            down = up = false;
            foreach (var e in queued)
            {
                if (e.type <= EventType.MouseDrag) mouse = e.screenPosition;
                else e.screenPosition = mouse;
                if (e.type == EventType.MouseDown)
                {
                    bool again = Time.realtimeSinceStartup - lastDownTime < 0.5f && Vector2.Distance(mouse, lastDownAt) < 20;
                    clicks = again ? clicks + 1 : 1;
                    lastDownTime = Time.realtimeSinceStartup;
                    lastDownAt = mouse;
                    held = down = true;
                }
                else if (e.type == EventType.MouseUp)
                {
                    held = false;
                    up = true;
                }
                else if (e.type == EventType.MouseMove)
                {
                    if (!held) continue;
                    e.type = EventType.MouseDrag;
                }
                e.clickCount = clicks;
                events.Add(e);
            }
            queued.Clear();
        }
    }

    /// <summary>
    /// A GUI event. mousePosition is in the coordinates of the current GUI group (y down).
    /// </summary>
    public class Event
    {
        public static Event current;
        public EventType type;
        /// <summary>The type before a control used the event.</summary>
        public EventType rawType { get; internal set; }
        public KeyCode keyCode;
        public int clickCount;
        internal char character;
        internal Vector2 screenPosition;

        public Vector2 mousePosition { get { return GUI.ToLocal(screenPosition); } }

        public void Use()
        {
            if (type != EventType.Repaint && type != EventType.Layout) type = EventType.Used;
        }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8, Used = 12 }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Return = 13, Escape = 27, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    }
}
