// Stand-in for the Unity engine's Application (not the real engine): a Linux player by default; scene loads go to EngineLoop; paths under EngineLoop.PersistentDataPath.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, PS3 = 9,
        XBOX360 = 10, Android = 11, LinuxPlayer = 13, FlashPlayer = 15, MetroPlayerX86 = 18, WSAPlayerX86 = 18, MetroPlayerX64 = 19, WSAPlayerX64 = 19,
        MetroPlayerARM = 20, WSAPlayerARM = 20, WP8Player = 21, BlackBerryPlayer = 22
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage { English = 10 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string s_loadedLevelName = "";
        static int s_loadedLevel = -1;
        static LogCallback s_registered;

        public static event LogCallback logMessageReceived;

        [Obsolete("Application.RegisterLogCallback is deprecated. Use Application.logMessageReceived instead.")]
        public static void RegisterLogCallback(LogCallback handler) { s_registered = handler; }

        static readonly System.Collections.Concurrent.ConcurrentQueue<Action> s_queuedLogs = new System.Collections.Concurrent.ConcurrentQueue<Action>();

        // As in Unity, the callbacks hear of a log line on the main thread: lines from other threads wait for the next frame.
        internal static void FireLog(string condition, string stackTrace, LogType type)
        {
            if (!EngineLoop.OnMainThread)
            {
                s_queuedLogs.Enqueue(() => FireLog(condition, stackTrace, type));
                return;
            }
            LogCallback a = logMessageReceived, b = s_registered;
            if (a != null) a(condition, stackTrace, type);
            if (b != null) b(condition, stackTrace, type);
        }

        internal static void FireQueuedLogs()
        {
            Action fire;
            while (s_queuedLogs.TryDequeue(out fire)) fire();
        }

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isWebPlayer { get { return platform == RuntimePlatform.OSXWebPlayer || platform == RuntimePlatform.WindowsWebPlayer; } }

        public static bool isMobilePlatform
        {
            get
            {
                switch (platform)
                {
                    case RuntimePlatform.IPhonePlayer: case RuntimePlatform.Android: case RuntimePlatform.WP8Player: case RuntimePlatform.BlackBerryPlayer:
                    case RuntimePlatform.MetroPlayerARM:
                        return true;
                }
                return false;
            }
        }

        /// <summary>Stub-only setter: which player the program pretends to be (LinuxPlayer by default).</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static string persistentDataPath { get { return EngineLoop.PersistentDataPath; } }
        /// <summary>
        /// Unity gives a folder inside the player's data folder and creates nothing; this stub
        /// gives one under EngineLoop.PersistentDataPath and creates it when asked.
        /// </summary>
        public static string streamingAssetsPath { get { return Dir("StreamingAssets"); } }

        static string Dir(string name)
        {
            string p = Path.Combine(EngineLoop.PersistentDataPath, name);
            Directory.CreateDirectory(p);
            return p;
        }

        /// <summary>
        /// Both answers are fixed here: always on a local network and always English, where Unity
        /// reports the device's connection and language.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static string loadedLevelName { get { return s_loadedLevelName; } }
        public static int loadedLevel { get { return s_loadedLevel; } }

        internal static void SetLoadedLevel(string name, int index)
        {
            s_loadedLevelName = name;
            s_loadedLevel = index;
        }

        internal static void ResetLevel() { SetLoadedLevel("", -1); }

        public static void LoadLevel(string name) { EngineLoop.LoadScene(name, false); }

        public static void LoadLevel(int index) { EngineLoop.LoadScene(EngineLoop.SceneName(index), false); }

        public static AsyncOperation LoadLevelAsync(string levelName) { return EngineLoop.LoadScene(levelName, false); }

        public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return EngineLoop.LoadScene(levelName, true); }

        public static void Quit() { EngineLoop.ApplicationQuit(); }

        /// <summary>The addresses the game asked the device to open, in order (no browser here).</summary>
        public static System.Collections.Generic.List<string> OpenedURLs { get; } = new System.Collections.Generic.List<string>();

        public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("Application.OpenURL: " + url); }

        /// <summary>
        /// Does nothing in this stub; Unity calls the hosting page's script function in a web
        /// player.
        /// </summary>
        public static void ExternalCall(string functionName, params object[] args) { }
    }

    public enum DeviceType { Desktop = 3 }

    public static class SystemInfo
    {
        static string s_deviceId;

        // A stable id: a GUID made once and kept under EngineLoop.PersistentDataPath.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_deviceId != null) return s_deviceId;
                string file = Path.Combine(EngineLoop.PersistentDataPath, "device-id");
                if (File.Exists(file)) s_deviceId = File.ReadAllText(file).Trim();
                if (string.IsNullOrEmpty(s_deviceId))
                {
                    s_deviceId = Guid.NewGuid().ToString("N");
                    File.WriteAllText(file, s_deviceId);
                }
                return s_deviceId;
            }
        }

        // Forgets the cached id so that a changed PersistentDataPath is read again.
        internal static void ForgetDeviceId() { s_deviceId = null; }

        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        /// <summary>
        /// Megabytes as in Unity, but taken from the .NET runtime's view of available memory, which
        /// can be a process or container limit, not the machine's RAM.
        /// </summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        /// <summary>
        /// From here on every graphics answer is fixed (no device, no stencil, render texture or
        /// image effect support, 4096 texture limit), where Unity reports the real hardware.
        /// </summary>
        public static int graphicsMemorySize { get { return 0; } }
        public static string graphicsDeviceName { get { return "None"; } }
        public static string graphicsDeviceVendor { get { return "None"; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static string graphicsDeviceVersion { get { return "None"; } }
        public static int graphicsShaderLevel { get { return 0; } }
        public static int graphicsPixelFillrate { get { return -1; } }
        public static bool supportsStencil { get { return false; } }
        public static bool supportsRenderTextures { get { return false; } }
        public static bool supportsImageEffects { get { return false; } }
        public static bool supportsLocationService { get { return false; } }
        public static NPOTSupport npotSupport { get { return NPOTSupport.Full; } }
        public static int maxTextureSize { get { return 4096; } }
    }

    public enum NPOTSupport { Full = 2 }
}
