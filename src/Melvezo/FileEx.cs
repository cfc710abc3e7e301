using System.IO;

namespace Melvezo
{
    public static class FileEx
    {
        /// <summary>
        /// The file's text; null when it can't be read.
        /// </summary>
        public static string ReadAllText(string path)
        {
            try
            {
                return File.ReadAllText(path);
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}
