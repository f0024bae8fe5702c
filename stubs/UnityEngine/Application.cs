// Stand-in for UnityEngine (Unity's engine API): Debug, Application, PlayerPrefs, Screen, Resources, ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    // Writes to the console and raises Application.logMessageReceived.
    public static class Debug
    {
        /// <summary>
        /// Always true here, while Unity gives true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => true;
        public static void Log(object message) => Write(message, LogType.Log);
        /// <summary>
        /// The context object is ignored here, while Unity uses it to highlight that object in the
        /// editor when the message is selected.
        /// </summary>
        public static void Log(object message, Object context) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogWarning(object message, Object context) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogError(object message, Object context) => Write(message, LogType.Error);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context)
            => Application.Raise(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        /// <summary>
        /// Draws nothing here, while Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        static void Write(object message, LogType type)
            => Application.Raise(message == null ? "Null" : message.ToString(), "", type);
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static string persistentDataPath => Host.PersistentDataPath;
        /// <summary>
        /// Always true here, while in Unity it is false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>
        /// Only stored here: unlike in Unity, setting it does not pace frames.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            string prefix = type == LogType.Log || type == LogType.Exception ? "" : type + ": ";
            Console.WriteLine(prefix + condition + (type == LogType.Exception ? "\n" + stackTrace : ""));
            if (Host.mainThread >= 0 && Environment.CurrentManagedThreadId != Host.mainThread) return;   // main thread only, as in Unity
            try { logMessageReceived?.Invoke(condition, stackTrace, type); }
            catch (Exception e) { Console.Error.WriteLine("Exception in a log handler: " + e); }
        }
    }


    // Kept in memory, loaded lazily from persistentDataPath/PlayerPrefs.json; Save writes the file.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;
        static string FilePath => Path.Combine(Host.PersistentDataPath, "PlayerPrefs.json");
        // Forgets the values held, so that the next start reads the file as a new process does
        internal static void Reset() => values = null;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null && loadedFrom == FilePath) return values;
                loadedFrom = FilePath;
                values = new Dictionary<string, object>();
                if (File.Exists(loadedFrom))
                    foreach (var pair in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(loadedFrom)))
                        values[pair.Key] = pair.Value is long l ? (int)l : pair.Value is double d ? (float)d : pair.Value;
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        /// <summary>
        /// Only Save writes the file here, while Unity also saves PlayerPrefs when the application
        /// quits, so values set without Save are lost at exit.
        /// </summary>
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
    }

    public static class Screen
    {
        /// <summary>
        /// These are settable fixed values here, while in Unity width and height are read-only and
        /// follow the actual window.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 160f;
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data);
        public override string ToString() => text;
    }

    // Reads a TextAsset from the Resources folder beside the program; anything else is not found (null).
    public static partial class Resources
    {
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault();
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(full) };
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.InitDefaults(so);
            Host.Send(so, "Awake");
            Host.Send(so, "OnEnable");
            return so;
        }
    }
}
