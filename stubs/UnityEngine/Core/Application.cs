// Stand-in for Unity's Time, Debug, Application, Screen and PlayerPrefs (files under persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        static float _deltaTime = 1f / 60f;
        /// <summary>The frame's time step; inside FixedUpdate (and the physics step), as in Unity, the fixed step.</summary>
        public static float deltaTime { get => InFixedStep ? fixedDeltaTime : _deltaTime; private set => _deltaTime = value; }
        internal static bool InFixedStep;
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; } = 1f / 60f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Same as time here, while Unity's fixedTime moves in fixedDeltaTime steps.
        /// </summary>
        public static float fixedTime => time;
        public static float timeScale { get; set; } = 1f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => Engine.RealtimeSinceStartup;
        /// <summary>
        /// Never reset on a scene load here, because time only grows, while Unity's
        /// timeSinceLevelLoad restarts with each level.
        /// </summary>
        public static float timeSinceLevelLoad => time;
        /// <summary>
        /// No smoothing here, just deltaTime, while Unity smooths it over frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        internal static void Advance(float realDt)
        {
            unscaledDeltaTime = Math.Min(realDt, maximumDeltaTime);
            unscaledTime += unscaledDeltaTime;
            deltaTime = unscaledDeltaTime * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object _lock = new object();
        static TextWriter _output;
        /// <summary>Where Debug output goes (the current Console.Out unless set).</summary>
        public static TextWriter Output { get => _output ?? Console.Out; set => _output = value; }
        public static bool isDebugBuild => true;
        static void Write(LogType type, object message, string stack = "")
        {
            string text = message?.ToString() ?? "Null";
            lock (_lock)
            {
                Output.WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
                Output.Flush();
            }
            Application.RaiseLog(text, stack, type);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception)
        {
            var frame = (exception.StackTrace ?? "").Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? "";
            Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message} ({frame})", exception.StackTrace ?? "");
        }
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// The debug drawing calls and Break do nothing here, while in the Unity editor they draw
        /// lines in the Scene view and pause play.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void Break() { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string c, string s, LogType t) => logMessageReceived?.Invoke(c, s, t);

        static string _persistent;
        /// <summary>$UNITY_PERSISTENT_DATA_PATH, or a folder under the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (_persistent != null) return _persistent;
                var env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                var p = !string.IsNullOrEmpty(env) ? env
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "HomeDesign");
                Directory.CreateDirectory(p);
                return _persistent = p;
            }
        }
        /// <summary>Forgets the cached data path (tests switch folders between runs).</summary>
        public static void ResetPaths() { _persistent = null; PlayerPrefs.Forget(); }
        /// <summary>
        /// dataPath and temporaryCachePath sit under persistentDataPath and are created on first
        /// read, while Unity's dataPath is the game's own data folder.
        /// </summary>
        public static string dataPath { get { var p = Path.Combine(persistentDataPath, "Data"); Directory.CreateDirectory(p); return p; } }
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath { get { var p = Path.Combine(persistentDataPath, "Cache"); Directory.CreateDirectory(p); return p; } }
        /// <summary>
        /// Fixed answers here: a Linux player, not the editor, English, always focused and
        /// reachable by local network.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static string version => "1.0";
        public static string productName => "HomeDesign";
        public static string companyName => "HomeDesign";
        public static string identifier => "com.homedesign.app";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static int targetFrameRate { get; set; } = 60;
        public static bool runInBackground { get; set; } = true;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>The device's browser: the URL is printed.</summary>
        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); Console.Out.Flush(); }
        public static void Quit() => Quit(0);
        /// <summary>
        /// Only logs here and ignores the exit code, so the process keeps running, while Unity's
        /// player quits.
        /// </summary>
        public static void Quit(int exitCode) => Debug.Log("Application.Quit");
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 96f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool fullScreen { get; set; }
        /// <summary>
        /// The safe area here is always the whole screen.
        /// </summary>
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static int sleepTimeout { get; set; }
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    /// <summary>PlayerPrefs kept in PlayerPrefs.json under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : null;
                return _values ??= new Dictionary<string, object>();
            }
        }
        internal static void Forget() => _values = null;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        /// <summary>
        /// Each change writes the whole file at once here, while Unity keeps changes in memory
        /// until Save or quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) { Values[key] = (long)value; Save(); }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue;
        public static void SetFloat(string key, float value) { Values[key] = (double)value; Save(); }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) && v is double d ? (float)d : defaultValue;
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
    }
}
