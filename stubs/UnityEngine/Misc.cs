// A stand-in for the Unity engine's services (Time, Screen, Application, SystemInfo, PlayerPrefs,
// Debug, Handheld, SceneManager), written from what the project's scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Simulated time: every frame is 1/30 s; time and deltaTime follow timeScale.
    /// </summary>
    public static class Time
    {
        const float Step = 1f / 30;
        public static float timeScale = 1;

        public static float time { get; private set; }

        public static float realtimeSinceStartup { get; private set; }

        public static int frameCount { get; private set; }

        public static float deltaTime { get { return Step * timeScale; } }

        internal static void Advance()
        {
            frameCount++;
            time += deltaTime;
            realtimeSinceStartup += Step;
        }

        internal static void Reset()
        {
            timeScale = 1;
            time = realtimeSinceStartup = 0;
            frameCount = 0;
        }
    }

    /// <summary>
    /// The screen in pixels, set by Host.SetScreen, at a fixed dpi.
    /// </summary>
    public static class Screen
    {
        public static int width { get; internal set; } = 2048;

        public static int height { get; internal set; } = 1536;

        public static float dpi { get { return 264; } }
    }

    public enum RuntimePlatform { Android = 11 }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    /// <summary>
    /// The app's folders and its ways out; tests may set internetReachability.
    /// </summary>
    public static class Application
    {
        static string dataPath;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string persistentDataPath
        {
            get { return dataPath ?? (persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-data")); }
            internal set { Directory.CreateDirectory(Path.Combine(dataPath = value, "Cache")); }
        }

        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "Cache"); } }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static void OpenURL(string url) { Host.Print("url: " + url); }

        public static void Quit() { Host.Print("quit"); }

        public static void ExternalCall(string functionName, params object[] args)
        {
        }
    }

    /// <summary>
    /// The device; its identifier is fixed for a data folder.
    /// </summary>
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Application.persistentDataPath))).ToLowerInvariant(); }
        }

        public static string deviceModel { get { return "Stand-in Tablet"; } }
    }

    /// <summary>
    /// Small settings kept in PlayerPrefs.json under persistentDataPath.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (loadedFrom != File)
                {
                    loadedFrom = File;
                    values = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        /// <summary>Written to the file at once, as a later Save would.</summary>
        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save() { System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values)); }
    }

    /// <summary>
    /// Log lines go to Host.Output as "log: ", "warning: " and "error: ".
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) { Host.Print("log: " + message); }

        public static void LogWarning(object message) { Host.Print("warning: " + message); }

        public static void LogError(object message) { Host.Print("error: " + message); }
    }

    public enum FullScreenMovieControlMode { Full }

    /// <summary>
    /// The device's movie player; a movie is printed as "movie: url".
    /// </summary>
    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            Host.Print("movie: " + path);
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes; the project's scripts only name the namespace.
    /// </summary>
    public static class SceneManager
    {
    }
}
