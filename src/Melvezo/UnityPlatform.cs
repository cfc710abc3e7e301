using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// The platform the game runs on (Is...) and the one it is built for (IsFor...). Outside the
    /// editor both are the running platform.
    /// </summary>
    public static class UnityPlatform
    {
        public static PlatformKind Kind
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.WindowsPlayer:
                    case RuntimePlatform.WindowsEditor:
                        return PlatformKind.Windows;
                    case RuntimePlatform.OSXPlayer:
                    case RuntimePlatform.OSXEditor:
                        return PlatformKind.OSX;
                    case RuntimePlatform.Android:
                        return PlatformKind.Android;
                    case RuntimePlatform.IPhonePlayer:
                        return PlatformKind.IOS;
                    case RuntimePlatform.WebGLPlayer:
                        return PlatformKind.WebGL;
                    default:
                        return PlatformKind.Etc;
                }
            }
        }

        public static bool IsEditor { get { return Application.isEditor; } }
        public static bool IsAndroid { get { return Application.platform == RuntimePlatform.Android; } }
        public static bool IsIOS { get { return Application.platform == RuntimePlatform.IPhonePlayer; } }

        public static bool IsForWindows { get { return Kind == PlatformKind.Windows; } }
        public static bool IsForAndroid { get { return Kind == PlatformKind.Android; } }
        public static bool IsForIOS { get { return Kind == PlatformKind.IOS; } }
        public static bool IsForWebGL { get { return Kind == PlatformKind.WebGL; } }

        /// <summary>
        /// The scripting runtime.
        /// </summary>
        public static string Backend
        {
            get { return System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription; }
        }
    }

    /// <summary>
    /// The assemblies Unity builds from the project.
    /// </summary>
    public static class UnityAssembly
    {
        /// <summary>
        /// The game's script assembly, which holds the framework too.
        /// </summary>
        public static System.Reflection.Assembly Script
        {
            get { return typeof(UnityAssembly).Assembly; }
        }
    }
}
