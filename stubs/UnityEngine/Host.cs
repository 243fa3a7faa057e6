// A stand-in for the Unity player's part: the frame loop, and the host API (Host) by which tests
// and the example program drive it: screen size, frames, input, what was drawn, printed lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// One thing the last Repaint drew: Kind is "texture", "label", "button", "field" or "window";
    /// Rect is on screen, clipped to its groups.
    /// </summary>
    public class Drawn
    {
        public string Kind;
        public string Text;
        public Rect Rect;

        public override string ToString()
        {
            return string.Format("{0} \"{1}\" {2:0},{3:0} {4:0}x{5:0}", Kind, Text.Replace("\n", "\\n"), Rect.x, Rect.y, Rect.width, Rect.height);
        }
    }

    /// <summary>
    /// Runs the world: frames on simulated time, input at GUI coordinates (origin top-left, y down).
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
        internal static bool inFrame;
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static string resourcesPath;
        static List<Drawn> drawn = new List<Drawn>();

        /// <summary>Lines as they are printed: "log: ", "warning: ", "error: ", "url: ", "sound: ", "movie: ", "quit".</summary>
        public static event Action<string> Output;

        /// <summary>The folder playing Assets/Resources: the nearest "Resources" walking up.</summary>
        public static string ResourcesPath
        {
            get
            {
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                {
                    for (var d = new DirectoryInfo(start); resourcesPath == null && d != null; d = d.Parent)
                    {
                        if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) resourcesPath = Path.Combine(d.FullName, "Resources");
                    }
                }
                return resourcesPath;
            }
        }

        /// <summary>What the last frame's Repaint drew, in order.</summary>
        public static List<Drawn> Screen { get { return drawn; } }

        public static int PendingRequests { get { return WWW.Pending; } }

        /// <summary>A fresh world: no objects, input, GUI state or time; data (and PlayerPrefs) from dataPath or a new folder.</summary>
        public static void Reset(string dataPath = null)
        {
            Quit();
            scene.Clear();
            destroyQueue.Clear();
            Time.Reset();
            Input.Reset();
            GUI.Reset();
            drawn = new List<Drawn>();
            Application.persistentDataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "unity-data-" + Guid.NewGuid().ToString("N"));
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Random.seed = 0;
        }

        /// <summary>The player quits: every object is destroyed, so each script's OnDestroy runs.</summary>
        public static void Quit()
        {
            foreach (var go in scene.ToArray())
            {
                if (go.transform.parent == null) Object.DestroyImmediate(go);
            }
        }

        /// <summary>The app goes to the background (true) or comes back: OnApplicationPause to every script.</summary>
        public static void Pause(bool paused)
        {
            foreach (var b in Scripts())
            {
                if (Live(b)) Call(b, "OnApplicationPause", paused);
            }
        }

        public static void SetScreen(int width, int height)
        {
            UnityEngine.Screen.width = width;
            UnityEngine.Screen.height = height;
        }

        /// <summary>
        /// Runs frames: Start (before a script's first Update, LateUpdate or OnGUI), Update,
        /// coroutines, LateUpdate, OnGUI per input event and for Repaint (each after a Layout),
        /// then what was destroyed goes.
        /// </summary>
        public static void Frame(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                inFrame = true;
                Time.Advance();
                Input.BeginFrame();
                Each("Update");
                foreach (var b in Scripts())
                {
                    foreach (var c in b.coroutines.ToArray())
                    {
                        if (c.Ready()) c.Step();
                    }
                }
                Physics.Simulate();
                Each("LateUpdate");
                foreach (var e in Input.events)
                {
                    Gui(new Event { type = EventType.Layout, screenPosition = e.screenPosition });
                    Gui(e);
                }
                Gui(new Event { type = EventType.Layout, screenPosition = Input.mouse });
                Gui(new Event { type = EventType.Repaint, screenPosition = Input.mouse });
                drawn = GUI.drawn;
                foreach (var d in destroyQueue.ToArray())
                {
                    if (d.Key > Time.time) continue;
                    destroyQueue.Remove(d);
                    Object.DestroyImmediate(d.Value);
                }
                inFrame = false;
            }
        }

        /// <summary>Frames, sleeping a little each, until no WWW is pending for two frames.</summary>
        public static void Wait(int maxFrames = 900)
        {
            for (int i = 0, idle = 0; i < maxFrames && idle < 2; i++)
            {
                Frame();
                idle = PendingRequests == 0 ? idle + 1 : 0;
                if (idle == 0) Thread.Sleep(2);
            }
        }

        public static void Press(float x, float y) { Input.Queue(EventType.MouseDown, x, y); }

        public static void Move(float x, float y) { Input.Queue(EventType.MouseMove, x, y); }

        public static void Release(float x, float y) { Input.Queue(EventType.MouseUp, x, y); }

        public static void Click(float x, float y)
        {
            Press(x, y);
            Frame();
            Release(x, y);
            Frame();
        }

        public static void Drag(float x1, float y1, float x2, float y2, int steps = 10)
        {
            Press(x1, y1);
            Frame();
            for (int i = 1; i <= steps; i++)
            {
                Move(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
                Frame();
            }
            Release(x2, y2);
            Frame();
        }

        public static void Key(KeyCode key)
        {
            Input.Queue(EventType.KeyDown, 0, 0, key);
            Frame();
            Input.Queue(EventType.KeyUp, 0, 0, key);
            Frame();
        }

        /// <summary>Types the text ('\b' erases) into the focused TextField, in one frame.</summary>
        public static void Type(string text)
        {
            foreach (var c in text) Input.Queue(EventType.KeyDown, 0, 0, c == '\b' ? KeyCode.Backspace : KeyCode.None, c);
            Frame();
        }

        public static string Dump() { return string.Join("\n", drawn); }

        internal static void Print(string line) { Output?.Invoke(line); }

        internal static void LogException(Exception e)
        {
            Print("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
        }

        static List<MonoBehaviour> Scripts() { return scene.ToArray().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList(); }

        static bool Live(MonoBehaviour b) { return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy; }

        static void StartPending()
        {
            foreach (var b in Scripts())
            {
                if (!Live(b) || b.started) continue;
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
            }
        }

        static void Each(string message)
        {
            StartPending();
            foreach (var b in Scripts())
            {
                if (Live(b) && b.started) Call(b, message);
            }
        }

        /// <summary>One OnGUI pass over the scripts: back to front (by GUI.depth) for Repaint, front to back for input.</summary>
        static void Gui(Event e)
        {
            StartPending();
            GUI.BeginPass(e);
            var order = Scripts().Where(b => Live(b) && b.started && FindMethod(b.GetType(), "OnGUI") != null).OrderByDescending(b => b.guiDepth).ToList();
            if (e.type != EventType.Repaint) order.Reverse();
            foreach (var b in order)
            {
                if (!Live(b)) continue;
                GUI.BeginScript(b.guiDepth, b.GetInstanceID());
                Call(b, "OnGUI");
                b.guiDepth = GUI.depth;
            }
            GUI.EndPass();
        }

        /// <summary>Calls a script's message method if it has one; what it throws is logged.</summary>
        internal static object Call(MonoBehaviour b, string name, object arg = null)
        {
            var method = FindMethod(b.GetType(), name);
            try
            {
                return method?.Invoke(b, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (Exception e)
            {
                LogException(e);
                return null;
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
            }
            return methods[key] = found;
        }

        /// <summary>A component type by name, in any loaded assembly (UnityEngine's without the namespace).</summary>
        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var found)) return found;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                found = found ?? assembly.GetType(name) ?? assembly.GetType("UnityEngine." + name);
            }
            return types[name] = found;
        }

        /// <summary>Runs change, then gives the scripts under go that became (in)active their Awake/OnEnable or OnDisable.</summary>
        internal static void ChangeActivation(GameObject go, Action change)
        {
            var all = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToArray();
            var before = all.Select(g => g.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < all.Length; i++)
            {
                bool now = all[i].activeInHierarchy;
                if (now == before[i]) continue;
                foreach (var m in all[i].components.OfType<MonoBehaviour>().ToArray())
                {
                    if (!now) m.Disable();
                    else if (!m.awoken) m.Wake();
                    else if (m.enabled) Call(m, "OnEnable");
                }
            }
        }
    }
}
