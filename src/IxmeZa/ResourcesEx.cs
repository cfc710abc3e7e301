using System;
using System.IO;

namespace IxmeZa
{
    public static class ResourcesEx
    {
        /// <summary>
        /// Writes a text file into the Resources folder the game loads from; path is relative to
        /// it and has its extension.
        /// </summary>
        public static void SaveTextFile(string path, string text)
        {
            var fullPath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            File.WriteAllText(fullPath, text);
        }
    }
}
