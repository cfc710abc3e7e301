using System.IO;
using UnityEngine;

namespace EvtaRel
{
    /// <summary>
    /// The duel saved on the device so that it can be taken up again: one file under the
    /// application's persistent data folder.
    /// </summary>
    public static partial class DuelSnapshot
    {
        const string FILE_NAME = "DuelSnapshot.json";

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
        }

        /// <summary>
        /// Removes the saved duel, if there is one.
        /// </summary>
        public static void DeleteData()
        {
            if (File.Exists(FilePath))
                File.Delete(FilePath);
        }
    }
}
