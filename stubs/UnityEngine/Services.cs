// Stand-in for the Unity engine (UnityEngine): Time, Input, Screen, Application, Resources,
// PlayerPrefs, Debug, audio, the Android Java bridge, attributes, ScriptableObject and coroutines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        internal static double _time, _fixed_time, _unscaled_time, _time_since_level_load;
        internal static bool _in_fixed;
        private static float _delta_time, _unscaled_delta_time;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        public static float deltaTime { get { return _in_fixed ? fixedDeltaTime : _delta_time; } }
        public static float unscaledDeltaTime { get { return _unscaled_delta_time; } }
        /// <summary>
        /// Sums the frame times given to BeginFrame rather than reading a wall clock as Unity does.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)_unscaled_time; } }
        public static float timeSinceLevelLoad { get { return (float)_time_since_level_load; } }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float frame_time)
        {
            _unscaled_delta_time = frame_time;
            _delta_time = frame_time * timeScale;
            _unscaled_time += frame_time;
            _time += _delta_time;
            _time_since_level_load += _delta_time;
            frameCount++;
        }

        internal static void Reset()
        {
            _time = _fixed_time = _unscaled_time = _time_since_level_load = 0;
            _delta_time = _unscaled_delta_time = 0f;
            _in_fixed = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        private static Vector3 _mouse_position;
        private static bool _pressed, _pending_down, _pending_up, _down, _up;
        private static readonly HashSet<KeyCode> _pending_keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return _mouse_position; } }
        /// <summary>
        /// Only button 0 is ever reported; other buttons always give false here, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && _pressed; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && _down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && _up; }
        public static bool GetKeyDown(KeyCode key) { return _keys.Contains(key); }

        internal static void SetMouse(Vector3 position, bool pressed)
        {
            _mouse_position = position;
            if (pressed && !_pressed) _pending_down = true;
            if (!pressed && _pressed) _pending_up = true;
            _pressed = pressed;
        }

        internal static void PressKey(KeyCode key) { _pending_keys.Add(key); }

        internal static void BeginFrame()
        {
            _down = _pending_down;
            _up = _pending_up;
            _pending_down = _pending_up = false;
            _keys.Clear();
            _keys.UnionWith(_pending_keys);
            _pending_keys.Clear();
        }

        internal static void Reset()
        {
            _mouse_position = Vector3.zero;
            _pressed = _pending_down = _pending_up = _down = _up = false;
            _pending_keys.Clear();
            _keys.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 720 by 1280 screen; Unity reports the real display size.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public enum SystemLanguage
    {
        Chinese, Dutch, English, French, German, Indonesian, Italian, Japanese, Korean, Norwegian, Polish,
        Portuguese, Russian, Spanish, Swedish, Thai, Turkish, Vietnamese, ChineseSimplified, ChineseTraditional
    }

    public static class Application
    {
        internal static int _loaded_level = -1;
        internal static string _loaded_level_name = "";
        private static string _persistent_data_path;

        public static int loadedLevel { get { return _loaded_level; } }
        public static string loadedLevelName { get { return _loaded_level_name; } }

        public static void LoadLevel(string name) { Engine.RequestLoad(name, -1, null); }
        public static void LoadLevel(int index) { Engine.RequestLoad(null, index, null); }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            return Engine.RequestLoad(name, -1, op) ? op : null;
        }

        public static void Quit()
        {
            Debug.Log("Quit");
            // Only sets a flag and logs; Unity ends the player.
            Engine.QuitRequested = true;
        }

        /// <summary>
        /// Only writes a log line; Unity opens the address in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        // From the GAME_DATA_PATH environment variable, else a folder under the temp directory.
        public static string persistentDataPath
        {
            get
            {
                if (_persistent_data_path == null)
                {
                    string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                    if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "GameData");
                    Directory.CreateDirectory(path);
                    _persistent_data_path = path;
                }
                return _persistent_data_path;
            }
        }

        // From the LANG environment variable (e.g. fr_FR.UTF-8), English otherwise.
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = (Environment.GetEnvironmentVariable("LANG") ?? "").Split('.', '@')[0].Replace('-', '_');
                string[] parts = lang.Split('_');
                string code = parts[0].ToLowerInvariant();
                string region = parts.Length > 1 ? parts[1].ToUpperInvariant() : "";
                switch (code)
                {
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "zh":
                        if (region == "TW" || region == "HK" || region == "MO") return SystemLanguage.ChineseTraditional;
                        if (region == "CN" || region == "SG") return SystemLanguage.ChineseSimplified;
                        return SystemLanguage.Chinese;
                    case "ko": return SystemLanguage.Korean;
                    case "es": return SystemLanguage.Spanish;
                    case "id": return SystemLanguage.Indonesian;
                    case "it": return SystemLanguage.Italian;
                    case "ja": return SystemLanguage.Japanese;
                    case "nl": return SystemLanguage.Dutch;
                    case "no":
                    case "nb":
                    case "nn": return SystemLanguage.Norwegian;
                    case "pl": return SystemLanguage.Polish;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    case "sv": return SystemLanguage.Swedish;
                    case "th": return SystemLanguage.Thai;
                    case "tr": return SystemLanguage.Turkish;
                    case "vi": return SystemLanguage.Vietnamese;
                    default: return SystemLanguage.English;
                }
            }
        }

        internal static void Reset()
        {
            _loaded_level = -1;
            _loaded_level_name = "";
            _persistent_data_path = null;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour _owner;
        internal readonly Stack<System.Collections.IEnumerator> _stack = new Stack<System.Collections.IEnumerator>();
        internal object _wait;
        internal int _frame;
        internal bool _done;
    }

    public class AsyncOperation
    {
        internal string _scene;
        internal bool _done;

        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get { return _done; } }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        // A prefab registered under that path, else <app>/Resources/<path>.txt as a TextAsset, else null.
        public static Object Load(string path) { return Load(path, null); }

        public static Object Load(string path, Type type)
        {
            if (type == null || type.IsAssignableFrom(typeof(GameObject)))
            {
                GameObject prefab = Engine.GetPrefab(path);
                if (prefab != null) return prefab;
            }
            if (type != null && !type.IsAssignableFrom(typeof(TextAsset))) return null;
            // Only .txt files become TextAssets here; Unity also loads other text extensions such
            // as .json, .xml and .bytes.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (!File.Exists(file)) return null;
            return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
    }

    // Kept in <persistentDataPath>/PlayerPrefs.txt, one "type<TAB>key<TAB>value" line per key
    // (escaped), read on first use and written on every change.
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Unload() { _values = null; }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return _values;
                foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                {
                    string[] f = line.Split('\t');
                    if (f.Length != 3) continue;
                    string key = Unescape(f[1]), value = Unescape(f[2]);
                    if (f[0] == "i") _values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                    else if (f[0] == "f") _values[key] = float.Parse(value, CultureInfo.InvariantCulture);
                    else _values[key] = value;
                }
                return _values;
            }
        }

        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var kv in Values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Writes the file on every set; Unity keeps changes in memory until Save is called or
            // the application quits.
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Output(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Engine.Output("[warning] " + message); }
        public static void LogError(object message) { Engine.Output("[error] " + message); }
        public static void LogException(Exception exception) { Engine.Output("[error] " + exception); }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                length = frequency > 0 ? (float)lengthSamples / frequency : 0f
            };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        public float pitch = 1f;
        public float panStereo;
        [NonSerialized] private bool _playing, _paused;
        [NonSerialized] private double _started_at;

        // Audio runs on real time; a clip that does not loop ends after its length.
        public bool isPlaying
        {
            get
            {
                if (!_playing || _paused) return false;
                if (loop || clip == null) return _playing && clip != null;
                // Ignores pitch: in Unity a clip at pitch 2 ends after half its length.
                return Time._unscaled_time - _started_at < clip.length;
            }
        }

        public void Play()
        {
            // Logs every play, which Unity does not do.
            Debug.Log("Play " + (clip == null ? "(no clip)" : clip.name));
            _playing = true;
            _paused = false;
            _started_at = Time._unscaled_time;
        }
        public void Stop() { _playing = _paused = false; }
        public void Pause()
        {
            if (!_playing || _paused) return;
            _paused = true;
        }
        public void UnPause() { _paused = false; }

        internal override void OnSwitched(bool on)
        {
            if (on && playOnAwake && clip != null) Play();
            else if (!on) Stop();
        }
    }

    // The device behind the Android Java bridge: every object answers the display density with a
    // fixed value (2) and calls return another such object.
    public class AndroidJavaObject : IDisposable
    {
        private static readonly Dictionary<string, object> _device = new Dictionary<string, object> { { "density", 2f } };

        private readonly string _class_name;

        public AndroidJavaObject(string className, params object[] args) { _class_name = className; }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public T Get<T>(string fieldName) { return Answer<T>(fieldName); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
        public void Dispose() { }

        private T Answer<T>(string name)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(_class_name + "." + name);
            object v;
            if (_device.TryGetValue(name, out v)) return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        /// <summary>
        /// Only runs the constructor, including a non-public one; Unity's CreateInstance also calls
        /// the object's Awake and OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
