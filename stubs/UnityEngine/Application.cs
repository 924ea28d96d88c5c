// Stand-in of the Unity engine: Application, Debug, PlayerPrefs, Resources, JsonUtility and the device (Screen, SystemInfo, Input, Android bridge).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        static string Setting(string name, string fallback) { string v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? fallback : v; }
        internal static string FindFolder(string variable, string folder)
        {
            string v = Environment.GetEnvironmentVariable(variable);
            if (!string.IsNullOrEmpty(v)) return v;
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "src", folder))) return Path.Combine(d.FullName, "src", folder);
            return Path.Combine(Directory.GetCurrentDirectory(), folder);
        }

        public static string persistentDataPath
        {
            get
            {
                // Taken from GAME_DATA_PATH or a fixed folder under the user profile, and created
                // on every read, not the per-platform folder that Unity picks.
                string path = Setting("GAME_DATA_PATH", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "stealth-game"));
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// Taken from GAME_STREAMING_ASSETS_PATH or from the first src/StreamingAssets found
        /// walking up from the app or working folder, unlike Unity's folder inside the build.
        /// </summary>
        public static string streamingAssetsPath { get { return FindFolder("GAME_STREAMING_ASSETS_PATH", "StreamingAssets"); } }
        public static string version { get { return Setting("GAME_VERSION", "1.0"); } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string loadedLevelName { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }
        /// <summary>
        /// Quit and OpenURL do nothing here, whereas Unity closes the player and opens the link.
        /// </summary>
        public static void Quit() { }
        public static void OpenURL(string url) { }
    }

    public static class Debug
    {
        static void Write(string kind, object message)
        {
            lock (typeof(Debug)) Console.WriteLine(kind + (message == null ? "Null" : message.ToString()));
        }
        public static void Log(object message) { Write("", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void Break() { }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, JsonElement> prefs;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, JsonElement> Prefs
        {
            get
            {
                if (prefs == null)
                    prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                return prefs;
            }
        }
        /// <summary>
        /// Each set rewrites the whole file at once, while Unity holds changes until Save or quit.
        /// </summary>
        static void Set(string key, object value) { Prefs[key] = JsonSerializer.SerializeToElement(value); Save(); }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs)); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue; }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void DeleteAll() { Prefs.Clear(); Save(); }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        internal static string Folder { get { return Application.FindFolder("GAME_RESOURCES_PATH", "Resources"); } }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string file = Folder;
            foreach (string part in path.Split('/'))
            {
                bool last = part == Path.GetFileName(path);
                file = !Directory.Exists(file) ? null : (last ? Directory.GetFiles(file).Where(f => !f.EndsWith(".meta")) : Directory.GetDirectories(file))
                    .FirstOrDefault(f => string.Equals(last ? Path.GetFileNameWithoutExtension(f) : Path.GetFileName(f), part, StringComparison.OrdinalIgnoreCase));
                if (file == null) break;
            }
            if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            if (PlayerLoopHost.prefabs.TryGetValue(path, out GameObject prefab) && (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject)))
                return prefab;
            if (prefab != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
                return prefab.GetComponent(systemTypeInstance);
            // Any other concrete Object type that is not a component gets a new empty instance
            // named after the path, even when nothing is at that path, where Unity returns null.
            if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(TextAsset) || !typeof(Object).IsAssignableFrom(systemTypeInstance)
                || typeof(Component).IsAssignableFrom(systemTypeInstance) || systemTypeInstance.IsAbstract) return null;
            var art = (Object)Activator.CreateInstance(systemTypeInstance, true);
            art.name = Path.GetFileName(path);
            return art;
        }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        /// <summary>
        /// Loads at once, so the request already holds its asset on return instead of filling it
        /// over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type) }; }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            AllowTrailingCommas = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UnityFields } },
        };
        static readonly JsonSerializerOptions pretty = new JsonSerializerOptions(options) { WriteIndented = true };

        static void UnityFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            if (info.CreateObject == null && !info.Type.IsAbstract) info.CreateObject = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(info.Type);
            info.Properties.Clear();
            for (Type t = info.Type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Object.Serialized(f) || !Object.SerializableType(f.FieldType, false)) continue;
                    if (info.Properties.Any(p => p.Name == f.Name)) continue;
                    JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    p.Get = o => f.GetValue(o) ?? Empty(f.FieldType);
                    p.Set = (o, v) => f.SetValue(o, v);
                    info.Properties.Add(p);
                }
        }

        static object Empty(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            return t.IsGenericType ? Activator.CreateInstance(t) : options.GetTypeInfo(t).CreateObject?.Invoke();
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint) { return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : options); }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return JsonSerializer.Deserialize(json, type, options);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 instead of the real screen or window size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        static string udid;
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (udid != null) return udid;
                string file = Path.Combine(Application.persistentDataPath, "device-id");
                // A random id saved in the data folder and kept until that file is removed, not
                // one derived from the device as in Unity.
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return udid = File.ReadAllText(file).Trim();
            }
        }
        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
        public static int graphicsMemorySize { get { return 0; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        /// <summary>
        /// No mouse or touch input ever arrives, and GetTouch throws for any index because the
        /// touch count stays zero.
        /// </summary>
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        // Test hook (not a Unity name): the key counts as pressed during the next frame.
        public static void PressKey(KeyCode key) { keysDown.Add(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        static readonly List<string> userLayers = new List<string>();
        int mask;
        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
        public static int NameToLayer(string layerName)
        {
            int i = Array.IndexOf(names, layerName);
            if (i >= 0) return i;
            if (string.IsNullOrEmpty(layerName)) return -1;
            // Unknown names get layers from 8 up in the order they are first asked for, then -1
            // past 31, while Unity gives -1 for any undefined name; for example, the first unknown
            // name maps to 8.
            lock (userLayers)
            {
                if (!userLayers.Contains(layerName)) userLayers.Add(layerName);
                return userLayers.IndexOf(layerName) + 8 < 32 ? userLayers.IndexOf(layerName) + 8 : -1;
            }
        }
        public static int GetMask(params string[] layerNames) { int m = 0; foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }

    // A Java class or plugin that a stand-in provides is the loaded type of the same full name; any other answers nothing.
    public class AndroidJavaObject : IDisposable
    {
        readonly Type type;
        readonly object instance;
        public AndroidJavaObject(string className, params object[] args)
        {
            // The class name is looked up as a loaded .NET type and nothing runs on Java; if no
            // type matches, calls give null or default, where Unity throws.
            type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
            if (type != null && !(this is AndroidJavaClass)) instance = Activator.CreateInstance(type, args);
        }
        AndroidJavaObject(object instance) { this.instance = instance; type = instance.GetType(); }
        static T As<T>(object r) { return r != null && typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(r) : r is T ? (T)r : default(T); }
        object Run(object target, string methodName, object[] args)
        {
            var method = type == null ? null : type.GetMethods().FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length && m.IsStatic == (target == null));
            return method == null ? null : method.Invoke(target, args);
        }
        public void Call(string methodName, params object[] args) { Run(instance, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return As<T>(Run(instance, methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { Run(null, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return As<T>(Run(null, methodName, args)); }
        public T Get<T>(string fieldName) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
    }
}
