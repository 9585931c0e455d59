// Stand-in for the Unity engine (UnityEngine): Time (a fixed 1/30 s a frame), Input (set by the host's typed
// commands), Application, Screen, PlayerPrefs and persistentDataPath (under GAME_DATA_PATH, default save/ in the
// working folder), Debug (to standard output), Random and JsonUtility (through Newtonsoft.Json). Not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        static float s_Time, s_Unscaled, s_LevelLoad;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// A frame always lasts EngineLoop.FrameTime scaled by timeScale, unlike Unity, which
        /// measures the time that really passed; smoothDeltaTime below is not smoothed.
        /// </summary>
        public static float deltaTime { get { return EngineLoop.FrameTime * timeScale; } }
        public static float unscaledDeltaTime { get { return EngineLoop.FrameTime; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float time { get { return s_Time; } }
        public static float unscaledTime { get { return s_Unscaled; } }
        /// <summary>
        /// Counts frame time, not the wall-clock time since startup as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_Unscaled; } }
        public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoad; } }
        /// <summary>
        /// Same as time, unlike Unity, where fixedTime moves in fixedDeltaTime steps.
        /// </summary>
        public static float fixedTime { get { return s_Time; } }
        public static int frameCount { get { return EngineLoop.FrameCount; } }
        public static int captureFramerate { get; set; }
        internal static void Reset() { s_Time = s_Unscaled = s_LevelLoad = 0f; timeScale = 1f; }
        internal static void Advance() { s_Time += deltaTime; s_Unscaled += EngineLoop.FrameTime; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, LeftShift = 304, LeftControl = 306, Mouse0 = 323, Menu = 319 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }
    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get { return Quaternion.identity; } }
        public Vector3 rotationRate { get { return Vector3.zero; } }
        public Vector3 gravity { get { return new Vector3(0f, -1f, 0f); } }
        public float updateInterval { get; set; }
    }

    /// <summary>Input as the host program's typed commands set it: keys and the mouse stand for the touch screen.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Held = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static bool s_MouseDown, s_MouseHeld, s_MouseUp;
        static readonly Gyroscope s_Gyro = new Gyroscope();
        public static Vector3 mousePosition { get; set; }
        public static Gyroscope gyro { get { return s_Gyro; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }
        public static bool touchSupported { get { return false; } }
        public static bool multiTouchEnabled { get; set; }
        public static bool anyKeyDown { get { return s_Down.Count > 0 || s_MouseDown; } }
        public static bool anyKey { get { return s_Held.Count > 0 || s_MouseHeld; } }
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static Touch GetTouch(int index) { throw new IndexOutOfRangeException(); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        /// <summary>
        /// The only button known is "Cancel", read as the Escape key, and GetAxis below always
        /// gives 0, unlike Unity, which maps buttons and axes through its input settings.
        /// </summary>
        public static bool GetButtonDown(string name) { return name == "Cancel" && GetKeyDown(KeyCode.Escape); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
        public static bool GetMouseButton(int button) { return button == 0 && s_MouseHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_MouseUp; }
        public static float GetAxis(string name) { return 0f; }

        /// <summary>The host presses a key for one frame.</summary>
        public static void PressKey(KeyCode key) { s_Down.Add(key); s_Held.Add(key); }
        /// <summary>The host presses (true) or releases (false) the touch screen at a point.</summary>
        public static void SetMouse(bool pressed, Vector3 position)
        {
            mousePosition = position;
            if (pressed && !s_MouseHeld) s_MouseDown = true;
            if (!pressed && s_MouseHeld) s_MouseUp = true;
            s_MouseHeld = pressed;
        }
        /// <summary>
        /// Held keys are cleared too, so GetKey is true only in the frame a key was pressed, unlike
        /// Unity, where it stays true while the key is held; nothing adds to s_Up, so GetKeyUp
        /// never returns true.
        /// </summary>
        internal static void EndFrame() { s_Down.Clear(); s_Held.Clear(); s_Up.Clear(); s_MouseDown = false; s_MouseUp = false; }
        internal static void Reset() { s_Down.Clear(); s_Held.Clear(); s_Up.Clear(); s_MouseDown = s_MouseHeld = s_MouseUp = false; mousePosition = Vector3.zero; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum SystemLanguage { Japanese = 22, English = 10, Unknown = 42 }

    public static class Application
    {
        /// <summary>
        /// The platform, language and reachability here are fixed values, not read from the machine
        /// as in Unity.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static bool runInBackground { get; set; }
        public static string version { get { return "1.0"; } }
        public static string productName { get { return "Game"; } }
        public static string identifier { get { return "com.example.game"; } }
        [Obsolete] public static string bundleIdentifier { get { return identifier; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string dataPath { get { return GameFiles.Root; } }
        public static string streamingAssetsPath { get { return Path.Combine(GameFiles.Root, "StreamingAssets"); } }
        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                p = Path.GetFullPath(string.IsNullOrEmpty(p) ? Path.Combine(Directory.GetCurrentDirectory(), "save") : p);
                Directory.CreateDirectory(p);
                return p;
            }
        }
        /// <summary>The stand-in has no browser: it prints the address.</summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
        /// <summary>
        /// Only prints and sets EngineLoop.QuitRequested, unlike Unity's Quit, which closes the
        /// player.
        /// </summary>
        public static void Quit() { Console.WriteLine("[Quit]"); EngineLoop.QuitRequested = true; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
    public struct Resolution { public int width; public int height; public int refreshRate; }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 640 by 1136, and SetResolution below is ignored, unlike Unity, which reports
        /// and changes the real screen.
        /// </summary>
        public static int width { get { return 640; } }
        public static int height { get { return 1136; } }
        public static float dpi { get { return 326f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 30 }; } }
        public static void SetResolution(int w, int h, bool full) { }
    }

    public static class SystemInfo
    {
        public static bool supportsGyroscope { get { return false; } }
        public static string deviceUniqueIdentifier { get { return "standin-device"; } }
        public static string deviceModel { get { return "Stand-in"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int systemMemorySize { get { return 4096; } }
    }

    /// <summary>PlayerPrefs kept in PlayerPrefs.json under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                return s_Values;
            }
        }
        internal static void Reset() { s_Values = null; }
        /// <summary>
        /// Each set, DeleteKey and DeleteAll writes the whole file at once, unlike Unity, which
        /// writes PlayerPrefs to disk on Save or when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = (long)value; Save(); }
        public static void SetFloat(string key, float value) { Values[key] = (double)value; Save(); }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) ? System.Convert.ToInt32(v) : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) ? System.Convert.ToSingle(v) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) ? System.Convert.ToString(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    /// <summary>The engine's log: lines go to standard output.</summary>
    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }
        public static bool developerConsoleVisible { get; set; }
        static void Write(string prefix, object message) { Console.WriteLine(prefix + (message ?? "Null")); }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { EngineLoop.LogException(exception); }
        public static void LogException(Exception exception, Object context) { EngineLoop.LogException(exception); }
        public static void Assert(bool condition) { if (!condition) Write("Assertion failed", ""); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assertion failed: ", message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }

    public static class Random
    {
        /// <summary>
        /// The fixed seed gives the same sequence on every run until InitState is called, unlike
        /// Unity, which seeds itself differently each run.
        /// </summary>
        static System.Random s_Rng = new System.Random(12345);
        public static void InitState(int seed) { s_Rng = new System.Random(seed); }
        [Obsolete] public static int seed { set { InitState(value); } }
        public static float value { get { return (float)s_Rng.NextDouble(); } }
        public static int Range(int min, int max) { return max <= min ? min : s_Rng.Next(min, max); }
        /// <summary>
        /// NextDouble stays below 1, so max is never returned, unlike Unity, whose float Range can
        /// give max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)s_Rng.NextDouble() * (max - min); }
        public static Vector2 insideUnitCircle { get { float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
        public static Vector3 insideUnitSphere { get { return new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)).normalized * value; } }
        public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    /// <summary>JsonUtility: the serialized fields (public or [SerializeField]) of plain classes and structs, no
    /// properties, with ISerializationCallbackReceiver; written through Newtonsoft.Json.</summary>
    public static class JsonUtility
    {
        class Resolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return SerializerRules.SerializedFields(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true; p.Writable = true;
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                c.MemberSerialization = MemberSerialization.Fields;
                c.Properties.Clear();
                foreach (MemberInfo m in GetSerializableMembers(objectType)) c.Properties.AddProperty(CreateProperty(m, MemberSerialization.Fields));
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                if (c.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                    c.DefaultCreator = () => SerializerRules.CreateInstance(objectType);
                return c;
            }
        }

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Culture = CultureInfo.InvariantCulture,
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object o = JsonConvert.DeserializeObject(json, type, s_Settings);
            if (o != null && !type.IsValueType) SerializerRules.FillNulls(o, 0);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
        }
    }
}
