// Stand-in for the Unity engine (time, logging, application paths, PlayerPrefs, screen and input); it draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static partial class Time
    {
        internal static double now;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time => (float)now;
        public static float timeScale { get; set; } = 1;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // Unity caps deltaTime at Time.maximumDeltaTime, but this stub does not, so Advance(2)
            // gives a deltaTime of 2.
            deltaTime = dt * timeScale;
            now += deltaTime;
        }

        internal static void Reset()
        {
            now = 0;
            deltaTime = unscaledDeltaTime = 0;
            timeScale = 1;
        }
    }

    // Writes to standard error and raises Application.logMessageReceived.
    public static partial class Debug
    {
        static readonly object gate = new object();

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            lock (gate) Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Raise(text, Environment.StackTrace, type);
        }
    }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        static string path;
        [ThreadStatic] static bool raising;

        // From UNITY_PERSISTENT_DATA_PATH, else a folder under the system's temporary folder.
        public static string persistentDataPath
        {
            get
            {
                if (path == null) SetPath(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"));
                return path;
            }
        }

        public static int targetFrameRate { get; set; } = -1;

        internal static void SetPath(string p)
        {
            if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "UnityPersistentData");
            p = Path.GetFullPath(p);
            Directory.CreateDirectory(p);
            path = p;
        }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            var handlers = logMessageReceived;
            if (handlers == null || raising) return;
            raising = true;
            try
            {
                foreach (LogCallback h in handlers.GetInvocationList())
                    try { h(condition, stackTrace, type); }
                    catch (Exception e) { Console.Error.WriteLine("Exception in a log handler: " + e); }
            }
            finally { raising = false; }
        }
    }

    // Kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;

        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs == null) Load();
                return prefs;
            }
        }

        internal static void Load()
        {
            prefs = new Dictionary<string, object>();
            if (!System.IO.File.Exists(File)) return;
            try
            {
                foreach (var p in JObject.Parse(System.IO.File.ReadAllText(File)).Properties())
                {
                    var v = p.Value;
                    if (v.Type == JTokenType.Integer) prefs[p.Name] = (int)v;
                    else if (v.Type == JTokenType.Float) prefs[p.Name] = (float)v;
                    else if (v.Type == JTokenType.String) prefs[p.Name] = (string)v;
                }
            }
            catch (Exception e) { Debug.LogError("PlayerPrefs could not be read: " + e.Message); }
        }

        static void Set(string key, object value)
        {
            Prefs[key] = value;
            Save();
        }

        static void Save() => System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Prefs, Formatting.Indented));

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => Prefs.TryGetValue(key, out var v) && v is string s ? s : "";
        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Prefs.Remove(key)) Save();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// This stub always reports 1136 by 640, unlike Unity, which reports the current screen or
        /// window size.
        /// </summary>
        public static int width => 1136;
        public static int height => 640;
    }

    // A touch screen that is never touched.
    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
    }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
    }
}
