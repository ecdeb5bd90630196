// Stand-in for Unity's runtime services: Time, Debug, Application, Screen, SystemInfo, PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        public static float realtimeSinceStartup { get { return (float)Engine.RealTime; } }
        static float levelLoadTime;

        /// <summary>
        /// deltaTime here is the whole real step times timeScale with no upper cap; Unity clamps it
        /// to Time.maximumDeltaTime.
        /// </summary>
        internal static void Advance(float real)
        {
            unscaledDeltaTime = real;
            deltaTime = real * timeScale;
            time += deltaTime;
            unscaledTime += real;
            frameCount++;
        }
        internal static void LevelLoaded() { levelLoadTime = time; }
        internal static void Reset() { deltaTime = unscaledDeltaTime = time = unscaledTime = 0; timeScale = 1; frameCount = 0; levelLoadTime = 0; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Every line the game logs goes here as well as to the console (tests read it).</summary>
        public static event Action<string, LogType> logged;
        /// <summary>
        /// Always false here; Unity gives true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        static void Write(LogType type, object message)
        {
            string line = (type == LogType.Log ? "" : type + ": ") + (message == null ? "Null" : message.ToString());
            Console.WriteLine(line);
            logged?.Invoke(line, type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception e) { Write(LogType.Exception, e); }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
    }

    public enum RuntimePlatform { Android = 11, IPhonePlayer = 8, WindowsEditor = 7 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("DYNAMIX_DATA");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Dynamix");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "Cache"); } }
        public static string dataPath { get { return Path.Combine(Environment.CurrentDirectory, "Dynamix_Data"); } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static int targetFrameRate { get; set; } = 60;
        public static bool runInBackground { get; set; }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        /// <summary>
        /// Fixed to Android here regardless of the host machine; Unity reports the platform the
        /// game actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string version { get { return "1.0"; } }
        public static string bundleIdentifier { get { return "com.c4cat.dynamix"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static void Quit() { Debug.Log("Application.Quit"); Engine.quitRequested = true; }
        /// <summary>
        /// Only logs here; Unity opens the URL.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Screen
    {
        /// <summary>
        /// Screen size is fixed at 1920 by 1080 here and SetResolution below does nothing; in Unity
        /// both follow the real display, and SetResolution changes it.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static float dpi { get { return 320f; } }
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static void SetResolution(int w, int h, bool full) { }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string deviceUniqueIdentifier { get { return AndroidJavaClass.DeviceSerial; } }
        public static string operatingSystem { get { return "Android OS (stand-in)"; } }
        public static int graphicsMemorySize { get { return 1024; } }
        public static int systemMemorySize { get { return 4096; } }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }
        internal static void Reload() { values = null; }
        /// <summary>
        /// Every set writes the whole file at once here; Unity writes preferences to disk only on
        /// Save or when the application quits.
        /// </summary>
        static void Set(string key, object v) { Values[key] = JsonSerializer.SerializeToElement(v); Save(); }
        public static void Save() { if (values != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(values)); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void SetInt(string key, int v) { Set(key, v); }
        public static void SetFloat(string key, float v) { Set(key, v); }
        public static void SetString(string key, string v) { Set(key, v); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int d) { return Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : d; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float d) { return Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : d; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string d) { return Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.String ? e.GetString() : d; }
    }
}
