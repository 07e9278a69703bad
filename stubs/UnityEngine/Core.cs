// Stand-in for UnityEngine's services: Time, Debug, Application, PlayerPrefs (kept in a file),
// Input (fed by the host), Screen, SystemInfo, Resources (files under the build's Resources folder)
// and the inspector attributes. Settings come from environment variables:
//   UNITY_PERSISTENT_PATH  persistent data folder (default: ./PersistentData under the working folder)
//   UNITY_STREAMING_PATH   streaming assets folder (default: StreamingAssets beside the game dll)
//   UNITY_RESOURCES_PATH   Resources folder (default: Resources beside the game dll)
//   UNITY_SCREEN           screen size "WxH" (default 720x1280)
//   UNITY_QUIET            1: Debug.Log writes nothing to the console (warnings and errors still
//                          do, and every message still goes to listeners)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 1f / 3f;
        public static float timeScale = 1;
        public static int frameCount { get; internal set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = Math.Min(dt, maximumDeltaTime) * timeScale;
            time += deltaTime;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }
        /// <summary>
        /// The context object is dropped. Unity uses it to tie the message to that object.
        /// </summary>
        public static void Log(object message, Object context) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogError(object message, Object context) { Write(message, LogType.Error); }
        public static void LogException(Exception ex) { Write(ex.ToString(), LogType.Exception); }

        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            if (type != LogType.Log || Environment.GetEnvironmentVariable("UNITY_QUIET") != "1")
            {
                Console.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + text);
            }
            // Listeners get an empty stack trace except for exceptions, where the exception's full
            // text is passed again. Unity passes a real stack trace with every message.
            Application.RaiseLog(text, type == LogType.Exception ? text : "", type);
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static int targetFrameRate = -1;

        internal static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        static string GameDir
        {
            get
            {
                string dir = AppContext.BaseDirectory;
                return dir;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                string p = Setting("UNITY_PERSISTENT_PATH", Path.Combine(Directory.GetCurrentDirectory(), "PersistentData"));
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string streamingAssetsPath { get { return Setting("UNITY_STREAMING_PATH", Path.Combine(GameDir, "StreamingAssets")); } }
        internal static string resourcesPath { get { return Setting("UNITY_RESOURCES_PATH", Path.Combine(GameDir, "Resources")); } }
        /// <summary>The game's target.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        internal static void RaiseLog(string text, string stack, LogType type) { logMessageReceived?.Invoke(text, stack, type); }

        public static void Quit()
        {
            if (Engine.QuitRequested)
            {
                return;
            }
            Engine.QuitRequested = true;
            foreach (Component c in Engine.AllComponents(true))
            {
                Engine.Send(c, "OnApplicationQuit", null);
            }
            Debug.Log("Application.Quit");
        }
    }

    /// <summary>Key and value pairs kept in PlayerPrefs.txt in the persistent folder (a line a key).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values;
        static string s_file;

        static Dictionary<string, string> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (s_values == null || s_file != file)
                {
                    s_file = file;
                    s_values = new Dictionary<string, string>();
                    if (File.Exists(file))
                    {
                        foreach (string line in File.ReadAllLines(file))
                        {
                            int i = line.IndexOf('=');
                            if (i > 0) s_values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                        }
                    }
                }
                return s_values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            // Every set rewrites the whole file at once. Unity keeps changes in memory until Save
            // or quit.
            Save();
        }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Values)
            {
                lines.Add(Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value));
            }
            File.WriteAllLines(s_file, lines);
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static int GetInt(string key, int def = 0)
        {
            string v;
            int r;
            return Values.TryGetValue(key, out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out r) ? r : def;
        }
        public static string GetString(string key, string def = "")
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : def;
        }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Input state for the current frame, set by the host before Engine.Step.</summary>
    public static class Input
    {
        static readonly Dictionary<KeyCode, int> s_held = new Dictionary<KeyCode, int>();
        static Touch[] s_touches = new Touch[0];
        public static Vector3 mousePosition { get; set; }

        public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
        public static int touchCount { get { return s_touches.Length; } }
        public static Touch GetTouch(int index) { return s_touches[index]; }
        /// <summary>True on the first frame a key is held.</summary>
        public static bool GetKeyDown(KeyCode key) { int frame; return s_held.TryGetValue(key, out frame) && frame == Time.frameCount; }

        /// <summary>Host: the touches of the next frame.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            s_touches = touches ?? new Touch[0];
            if (s_touches.Length > 0) mousePosition = s_touches[0].position;
        }
        /// <summary>Host: press (true) or release (false) a key from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed) s_held.TryAdd(key, Time.frameCount + 1);
            else s_held.Remove(key);
        }
    }

    public static class Screen
    {
        static int Part(int i)
        {
            string[] wh = Application.Setting("UNITY_SCREEN", "720x1280").Split('x');
            return int.Parse(wh[i], CultureInfo.InvariantCulture);
        }
        public static int width { get { return Part(0); } }
        public static int height { get { return Part(1); } }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is the machine name in lower case, so two machines with the same name share an
        /// identifier. Unity derives it from the device instead.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName.ToLowerInvariant(); } }
    }

    public class TextAsset : Object
    {
        byte[] m_bytes;
        public TextAsset(string text) { m_bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_bytes); } }
        public byte[] bytes { get { return m_bytes; } }
    }

    /// <summary>
    /// Assets from files under the Resources folder by path without extension: GameObject from
    /// .prefab.txt (PrefabReader's format), TextAsset from .bytes/.txt/.json, Texture2D or Sprite from
    /// .png, AudioClip from .wav. Loaded assets are cached, as Unity keeps them.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            return LoadFrom(Application.resourcesPath, path, type, s_cache);
        }

        internal static Object LoadFrom(string root, string path, Type type, Dictionary<string, Object> cache)
        {
            string key = root + "|" + path + "|" + type.Name;
            Object found;
            if (cache.TryGetValue(key, out found) && found != null)
            {
                return found;
            }
            string basePath = Path.Combine(root, path);
            found = null;
            if ((type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type)) && File.Exists(basePath + ".prefab.txt"))
            {
                GameObject go = PrefabReader.ReadPrefab(basePath + ".prefab.txt");
                found = type == typeof(GameObject) || type == typeof(Object) ? (Object)go : go.GetComponent(type);
            }
            else if (type == typeof(AudioClip) || (type == typeof(Object) && File.Exists(basePath + ".wav")))
            {
                if (File.Exists(basePath + ".wav")) found = AudioClip.FromWav(Path.GetFileName(path), File.ReadAllBytes(basePath + ".wav"));
            }
            else if (typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite) || (type == typeof(Object) && File.Exists(basePath + ".png")))
            {
                if (File.Exists(basePath + ".png"))
                {
                    Texture2D tex = new Texture2D(2, 2);
                    tex.LoadImage(File.ReadAllBytes(basePath + ".png"));
                    tex.name = Path.GetFileName(path);
                    found = type == typeof(Sprite) ? (Object)Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
                    found.name = tex.name;
                }
            }
            else if (type == typeof(TextAsset) || type == typeof(Object))
            {
                foreach (string ext in new[] { ".bytes", ".txt", ".json" })
                {
                    if (File.Exists(basePath + ext))
                    {
                        found = new TextAsset(File.ReadAllBytes(basePath + ext)) { name = Path.GetFileName(path) };
                        break;
                    }
                }
            }
            if (found != null)
            {
                cache[key] = found;
            }
            return found;
        }

        /// <summary>
        /// Nothing is freed: the cache keeps every loaded asset and the operation is already done.
        /// Unity unloads assets that nothing refers to.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }
}
