// Stand-in for Unity's runtime services: Time, Input, PlayerPrefs (kept in a JSON file),
// Application, Debug (to standard error), Screen, Resources.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Each frame is a fixed tenth of a second of game time.</summary>
        public const float FrameTime = 0.1f;
        internal static float timeValue;
        public static float deltaTime { get { return FrameTime; } }
        /// <summary>
        /// Unity's realtimeSinceStartup is wall-clock time; this stub gives the internal timeValue
        /// instead, while deltaTime stays the fixed FrameTime.
        /// </summary>
        public static float realtimeSinceStartup { get { return timeValue; } }
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public enum KeyCode
    {
        Escape = 27
    }

    /// <summary>What the host set for the next frame; cleared by the frame's end where one-shot.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<int> buttons = new HashSet<int>();
        internal static readonly List<Touch> touches = new List<Touch>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Vector3 mouse;

        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetMouseButton(int button) { return buttons.Contains(button); }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
    }

    /// <summary>
    /// Kept in memory, written as JSON to Application.persistentDataPath by Save() and on quit,
    /// read at first use.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        internal static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                        foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)))
                            values[kv.Key] = kv.Value is long l ? (object)(int)l : kv.Value is double d ? (object)(float)d : kv.Value;
                }
                return values;
            }
        }

        /// <summary>Forgets what is in memory, so the next use reads the file again.</summary>
        internal static void Reset() { values = null; }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { object v; return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    public enum SystemLanguage { English }
    /// <summary>
    /// Unity's LogType also has Assert between Error and Warning, so the numeric values of Warning,
    /// Log and Exception here are one lower than Unity's.
    /// </summary>
    public enum LogType { Error, Warning, Log, Exception }

    public static class Application
    {
        /// <summary>From the setting GAME_DATA_DIR; default: a folder "save" in the working folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                return Path.GetFullPath(string.IsNullOrEmpty(dir) ? "save" : dir);
            }
        }

        /// <summary>
        /// Unity's dataPath is the game's own data folder; this stub gives the same folder as
        /// persistentDataPath.
        /// </summary>
        public static string dataPath { get { return persistentDataPath; } }
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static int targetFrameRate;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        internal static void Log(string message, string stackTrace, LogType type)
        {
            Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + message + (string.IsNullOrEmpty(stackTrace) ? "" : "\n" + stackTrace));
            if (logMessageReceived != null) logMessageReceived(message, stackTrace, type);
        }

        /// <summary>Logs the address: there is no browser or store here.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        /// <summary>Ends the host after OnApplicationQuit.</summary>
        public static void Quit() { SceneRunner.Quit(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(message == null ? "Null" : message.ToString(), null, LogType.Log); }
        public static void LogWarning(object message) { Application.Log(message == null ? "Null" : message.ToString(), null, LogType.Warning); }
        public static void LogError(object message) { Application.Log(message == null ? "Null" : message.ToString(), null, LogType.Error); }
        public static void LogException(Exception e) { Application.Log(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception); }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// This stub fixes the screen at 1280 by 720, where Unity reports the actual screen or
        /// window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout;
    }

    public class TextAsset : Object
    {
        public string text;
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>The project's Resources folder is not here: nothing loads.</summary>
    public static class Resources
    {
        public static Object Load(string path) { return null; }
    }
}
