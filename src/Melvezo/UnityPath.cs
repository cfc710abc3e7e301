using System.IO;

namespace Melvezo
{
    /// <summary>
    /// Path joins: PlatformCombine with the running platform's separator, the others with '/'.
    /// </summary>
    public static class UnityPath
    {
        public static string PlatformCombine(this string a, string b)
        {
            return Path.Combine(a ?? string.Empty, b ?? string.Empty);
        }

        public static string Combine(string a, string b)
        {
            return Join(a, b);
        }

        public static string UnityCombine(string a, string b)
        {
            return Join(a, b);
        }

        public static string WebCombine(string a, string b)
        {
            return Join(a, b);
        }

        static string Join(string a, string b)
        {
            if (string.IsNullOrEmpty(a))
                return b ?? string.Empty;
            if (string.IsNullOrEmpty(b))
                return a;
            return a.TrimEnd('/', '\\') + "/" + b.TrimStart('/', '\\');
        }
    }

    public static class ApplicationEx
    {
        /// <summary>
        /// In the editor with the game not playing.
        /// </summary>
        public static bool IsEditingMode
        {
            get { return UnityEngine.Application.isEditor && !UnityEngine.Application.isPlaying; }
        }
    }

    /// <summary>
    /// Editor calls made from runtime code; outside the editor there is no asset to save.
    /// </summary>
    public static class EditorUtilityAccess
    {
        public static void SetDirty(UnityEngine.Object obj)
        {
        }
    }
}
