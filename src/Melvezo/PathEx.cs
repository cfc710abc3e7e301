using System.IO;

namespace Melvezo
{
    /// <summary>
    /// File paths on the device: joins, and the folders a path needs.
    /// </summary>
    public static class PathEx
    {
        public static string Combine(string a, string b)
        {
            return Path.Combine(a, b);
        }

        /// <summary>
        /// Creates the folders above a file path.
        /// </summary>
        public static void AssurePath(string filePath)
        {
            var directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
        }

        /// <summary>
        /// Creates the folder and the ones above it.
        /// </summary>
        public static void AssureDirectory(string directoryPath)
        {
            Directory.CreateDirectory(directoryPath);
        }

        /// <summary>
        /// Deletes the folder with everything in it, when there is one.
        /// </summary>
        public static void DeleteDirectory(string directoryPath)
        {
            if (Directory.Exists(directoryPath))
                Directory.Delete(directoryPath, true);
        }
    }
}
