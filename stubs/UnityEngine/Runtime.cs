// Stand-in for the Unity engine (UnityEngine): time, log, application, player preferences, screen and
// quality settings, and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static float _time, _deltaTime, _unscaledTime;
        static int _frameCount;
        public static float timeScale = 1f;
        public static float time { get { return _time; } }
        public static float deltaTime { get { return _deltaTime; } }
        public static float unscaledTime { get { return _unscaledTime; } }
        public static int frameCount { get { return _frameCount; } }
        /// <summary>Real seconds since start; it goes on within a frame too.</summary>
        public static float realtimeSinceStartup { get { return PlayerLoop.realtime; } }

        internal static void Reset() { _time = _deltaTime = _unscaledTime = 0f; _frameCount = 0; timeScale = 1f; }

        internal static void BeginFrame(float dt)
        {
            _frameCount++;
            // Unity caps deltaTime at Time.maximumDeltaTime; this stub applies no cap and only
            // scales the step by timeScale.
            _deltaTime = dt * timeScale;
            _time += _deltaTime;
            _unscaledTime += dt;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, string message, string stackTrace)
        {
            Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
            Application.RaiseLog(message, stackTrace, type);
        }
        static string Trace() { return new StackTrace(2, true).ToString(); }

        public static void Log(object message) { Write(LogType.Log, message == null ? "Null" : message.ToString(), Trace()); }
        /// <summary>
        /// The context object is dropped here, and in LogWarning and LogError too; in Unity it
        /// links the message to that object in the editor console.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message == null ? "Null" : message.ToString(), Trace()); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(LogType.Error, message == null ? "Null" : message.ToString(), Trace()); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? ""); }

        /// <summary>Lines drawn this run, as the scene view would show them.</summary>
        public static int drawnLines { get; private set; }
        /// <summary>
        /// Nothing is drawn and each overload only counts the call, whereas Unity shows the line in
        /// the scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { drawnLines++; }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { drawnLines++; }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { drawnLines++; }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback cb = logMessageReceived;
            if (cb != null) cb(condition, stackTrace, type);
        }
        /// <summary>The stand-in runs as a desktop player.</summary>
        public static bool isMobilePlatform { get { return false; } }
        public static int targetFrameRate = -1;
    }

    /// <summary>Kept in one plain file in the working directory, so that they last from run to run as on a
    /// device: read at first use, written by Save and at quit. A line a key: its type (f, i or s), the key
    /// and the value, tab-separated, the key and the text escaped.</summary>
    public static class PlayerPrefs
    {
        const string FILE = "PlayerPrefs.txt";
        static Dictionary<string, object> _stored;
        static Dictionary<string, object> _values { get { if (_stored == null) Load(); return _stored; } }
        public static bool HasKey(string key) { return _values.ContainsKey(key); }
        public static void SetFloat(string key, float value) { _values[key] = value; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return _values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static void SetInt(string key, int value) { _values[key] = value; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return _values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetString(string key, string value) { _values[key] = value; }
        public static string GetString(string key) { return _values.TryGetValue(key, out object v) && v is string s ? s : ""; }
        public static void DeleteKey(string key) { _values.Remove(key); }
        public static void DeleteAll() { _values.Clear(); }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> kv in _values)
                lines.Add((kv.Value is float ? "f" : kv.Value is int ? "i" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
            File.WriteAllLines(FILE, lines);
        }

        static void Load()
        {
            _stored = new Dictionary<string, object>();
            if (!File.Exists(FILE)) return;
            foreach (string line in File.ReadAllLines(FILE))
            {
                string[] p = line.Split('\t');
                string value = Uri.UnescapeDataString(p[2]);
                _stored[Uri.UnescapeDataString(p[1])] = p[0] == "f" ? float.Parse(value, CultureInfo.InvariantCulture) : p[0] == "i" ? int.Parse(value, CultureInfo.InvariantCulture) : (object)value;
            }
        }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class Screen
    {
        static Resolution _current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        static int _width = 1920, _height = 1080;
        public static Resolution currentResolution { get { return _current; } }
        public static int width { get { return _width; } }
        public static int height { get { return _height; } }
        /// <summary>
        /// The fullscreen flag is ignored and only the two sizes are stored, whereas Unity also
        /// switches between windowed and full-screen mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { _width = width; _height = height; }
    }

    public static class QualitySettings
    {
        static int _level = 3;
        public static int vSyncCount = 1;
        public static int GetQualityLevel() { return _level; }
        public static void SetQualityLevel(int index) { _level = index; }
        /// <summary>
        /// applyExpensiveChanges is ignored and only the number is kept, whereas Unity applies that
        /// level's settings.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { _level = index; }
        internal static void Reset() { _level = 3; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// These attributes drop their arguments, whereas Unity's HeaderAttribute, SpaceAttribute,
    /// TooltipAttribute and RangeAttribute keep them in public fields (header, height, tooltip, min
    /// and max) for editor code to read.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// No constructor here sets m_Type2; Unity's RequireComponent also has a constructor that
        /// takes three types and fills it.
        /// </summary>
        public System.Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(System.Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(System.Type requiredComponent, System.Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
}
