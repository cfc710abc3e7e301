// Stand-in for Unity's UnityEngine.Application: product facts, paths and quitting.
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        WebGLPlayer = 17,
    }

    public enum SystemLanguage
    {
        English = 10,
        Korean = 23,
        Unknown = 42,
    }

    public class Application
    {
        const string CompanyName = "DefaultCompany";

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        // Raised by every Debug log line, after it is written.
        public static event LogCallback logMessageReceived;

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler != null)
                handler(condition, stackTrace, type);
        }

        static string s_PersistentDataPath;
        static int s_TargetFrameRate = -1;

        public static string productName { get { return "Program"; } }
        public static string version { get { return "1.0"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return !EngineCore.s_Quitted; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        // The loop runs at its fixed frame whatever is asked; the value is kept.
        public static int targetFrameRate
        {
            get { return s_TargetFrameRate; }
            set { s_TargetFrameRate = value; }
        }

        // A folder under the temp directory, made on first use.
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    s_PersistentDataPath = Path.Combine(Path.GetTempPath(), CompanyName, productName);
                    Directory.CreateDirectory(s_PersistentDataPath);
                }
                return s_PersistentDataPath;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(Path.GetTempPath(), CompanyName, productName, "Cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // The loop finishes the frame, sends OnApplicationQuit and stops.
        public static void Quit()
        {
            EngineCore.s_QuitRequested = true;
        }

        // Called from OnApplicationQuit, it keeps the application running.
        public static void CancelQuit()
        {
            EngineCore.s_QuitCancelled = true;
        }

        // No browser is opened; the request is logged.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }
    }
}
