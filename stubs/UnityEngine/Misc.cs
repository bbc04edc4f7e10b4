// Stand-in for the engine's small services: Application, Debug, Time, Input, Random, SystemInfo, PlayerPrefs, audio, Animator, Screen and value types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public static class Application {
        /// <summary>
        /// A fixed, writable value in this stub; Unity's Application.version is read-only and comes
        /// from the project settings.
        /// </summary>
        public static string version = "0.1";

        public static event Action lowMemory;

        public static string streamingAssetsPath {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        // PERSISTENT_DATA_PATH, else a folder of the user's.
        public static string persistentDataPath {
            get {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // From the current UI culture, else the LANG environment variable.
        public static SystemLanguage systemLanguage {
            get {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                string lang = Environment.GetEnvironmentVariable("LANG");
                if (culture.Name == string.Empty && !string.IsNullOrEmpty(lang) && lang != "C" && lang != "POSIX") {
                    try {
                        culture = new CultureInfo(lang.Split('.')[0].Replace('_', '-'));
                    } catch (CultureNotFoundException) {
                    }
                }
                string name = culture.Name;
                if (name == string.Empty) return SystemLanguage.Unknown;
                if (culture.TwoLetterISOLanguageName == "zh") {
                    bool traditional = name.Contains("Hant") || name.EndsWith("TW") || name.EndsWith("HK") || name.EndsWith("MO");
                    return traditional ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                }
                SystemLanguage language;
                string english = new CultureInfo(culture.TwoLetterISOLanguageName).EnglishName;
                // Only the languages this stub's SystemLanguage names can match; for example,
                // fr-FR gives the English name French, the parse fails, and the result is Unknown.
                // Unity has a member for each language it supports.
                return Enum.TryParse<SystemLanguage>(english, out language) ? language : SystemLanguage.Unknown;
            }
        }

        public static void OpenURL(string url) {
            // Only logs the address, whereas Unity opens it in the browser.
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit() {
            // Only raises the flag for the host, whereas Unity closes the player.
            Engine.quitRequested = true;
        }

        internal static void RaiseLowMemory() {
            if (lowMemory != null) lowMemory();
        }

        internal static void Reset() {
            lowMemory = null;
        }
    }

    // To standard output; warnings and errors marked.
    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message) {
            Console.WriteLine("[warning] " + message);
        }

        public static void LogError(object message) {
            Console.WriteLine("[error] " + message);
        }
    }

    // Advances by Engine.frameTime each frame.
    public static class Time {
        static double _realtime;

        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup {
            get { return (float)_realtime; }
        }

        internal static void Advance(float step) {
            frameCount++;
            deltaTime = step;
            _realtime += step;
        }

        internal static void Reset() {
            _realtime = 0;
            deltaTime = 0;
            frameCount = 0;
        }
    }

    // Set by the host's Engine calls for one frame.
    public static class Input {
        internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        internal static readonly HashSet<int> mouseUp = new HashSet<int>();
        internal static Touch[] touches = new Touch[0];

        public static int touchCount {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index) {
            return touches[index];
        }

        public static bool GetKeyUp(KeyCode key) {
            return keysUp.Contains(key);
        }

        public static bool GetMouseButtonUp(int button) {
            return mouseUp.Contains(button);
        }

        internal static void Clear() {
            keysUp.Clear();
            mouseUp.Clear();
            touches = new Touch[0];
        }
    }

    public static class Random {
        static System.Random _random = new System.Random();

        public static float value {
            // NextDouble never reaches 1, whereas Unity's Random.value can return 1.0.
            get { return (float)_random.NextDouble(); }
        }
    }

    // In MB: GRAPHICS_MEMORY_SIZE and SYSTEM_MEMORY_SIZE, else a capable device's figures.
    public static class SystemInfo {
        public static int graphicsMemorySize, systemMemorySize;

        static SystemInfo() {
            Reset();
        }

        internal static void Reset() {
            graphicsMemorySize = Figure("GRAPHICS_MEMORY_SIZE", 2048);
            systemMemorySize = Figure("SYSTEM_MEMORY_SIZE", 4096);
        }

        static int Figure(string name, int unset) {
            int value;
            return int.TryParse(Environment.GetEnvironmentVariable(name), out value) ? value : unset;
        }
    }

    // Kept in memory.
    public static class PlayerPrefs {
        static readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public static void SetString(string key, string value) {
            _values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "") {
            string value;
            return _values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void DeleteAll() {
            _values.Clear();
        }
    }

    // Says when the sound is muted (volume 0) and when it comes back.
    public static class AudioListener {
        static float _volume = 1f;

        public static float volume {
            get { return _volume; }
            set {
                if ((value == 0f) != (_volume == 0f)) Debug.Log(value == 0f ? "Sound muted" : "Sound on");
                _volume = value;
            }
        }
    }

    // Plays for the clip's length in frame time; one-shots don't count as playing. Each clip started is logged.
    public class AudioSource : Behaviour {
        float _startedAt;
        bool _playing;

        public AudioClip clip;
        public float volume = 1f;

        public bool isPlaying {
            get { return _playing && clip != null && Time.realtimeSinceStartup - _startedAt < clip.length; }
        }

        public void Play() {
            _playing = true;
            _startedAt = Time.realtimeSinceStartup;
            Log(clip, string.Empty);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) {
            Log(clip, " once");
        }

        static void Log(AudioClip clip, string how) {
            if (clip == null) Debug.LogError("no clip to play");
            else Debug.Log("Playing " + clip.name + how + (AudioListener.volume == 0f ? " (muted)" : string.Empty));
        }
    }

    public class Animator : Behaviour {
        /// <summary>
        /// Does nothing in this stub; Unity sets the named trigger parameter.
        /// </summary>
        public void SetTrigger(string name) {
        }
    }

    public static class Screen {
        /// <summary>
        /// A fixed, writable width here; Unity's Screen.width is read-only and gives the real width
        /// in pixels.
        /// </summary>
        public static int width = 1080;
    }

    public static class TouchScreenKeyboard {
        public static bool hideInput;
    }

    [Serializable]
    public struct Vector2 {
        public float x;
        public float y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static float Distance(Vector2 a, Vector2 b) {
            float dx = a.x - b.x, dy = a.y - b.y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }
    }

    [Serializable]
    public struct Vector3 {
        public float x;
        public float y;
        public float z;

        public static Vector3 one {
            get { return new Vector3(1f, 1f, 1f); }
        }

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    [Serializable]
    public struct Color {
        public float r;
        public float g;
        public float b;
        public float a;

        public static Color white {
            get { return new Color(1f, 1f, 1f, 1f); }
        }

        public Color(float r, float g, float b, float a = 1f) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString() {
            // Gives the four values separated by spaces, for example "1 1 1 1" for white, whereas
            // Unity's Color.ToString uses a form like RGBA(1.000, 1.000, 1.000, 1.000).
            return string.Join(" ", new[] { r, g, b, a }.Select(v => v.ToString(CultureInfo.InvariantCulture)));
        }
    }

    [Serializable]
    public struct Rect {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Touch {
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum TouchPhase {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode {
        None = 0,
        Escape = 27
    }

    public enum SystemLanguage {
        Chinese, ChineseSimplified, ChineseTraditional, English, Unknown
    }
}
