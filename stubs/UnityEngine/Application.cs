// Stand-in for UnityEngine.Application: paths under the data folder (setting LUDO_DATA, default ./data), Quit ending the frame loop.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English = 10, Hindi = 43, Unknown = 42 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        /// <summary>The data folder; tests give each run its own.</summary>
        public static string DataFolder = Path.GetFullPath(Environment.GetEnvironmentVariable("LUDO_DATA") ?? "data");

        public static string persistentDataPath { get { return Folder("persistent"); } }
        public static string streamingAssetsPath { get { return Folder("StreamingAssets"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }
        public static string dataPath { get { return Folder("app"); } }

        static string Folder(string sub)
        {
            string path = Path.Combine(DataFolder, sub);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.evmera.ludoplus";
        public static string productName { get; set; } = "Ludo";
        public static string companyName { get; set; } = "";
        public static string unityVersion { get { return "2019.4"; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get; set; } = true;
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>Set by the host from the stand-in server's reach.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) { }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }

        public static void Quit() { Quit(0); }
        public static void Quit(int exitCode)
        {
            Debug.Log("Application.Quit");
            quitting?.Invoke();
            Engine.Broadcast("OnApplicationQuit", null);
            Engine.QuitRequested = true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }
    }
}
