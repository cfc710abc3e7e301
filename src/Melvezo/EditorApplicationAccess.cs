using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// The editor's state, as runtime code may ask it.
    /// </summary>
    public static class EditorApplicationAccess
    {
        /// <summary>
        /// In the editor with the game not running.
        /// </summary>
        public static bool IsEditing { get { return Application.isEditor && !Application.isPlaying; } }
    }
}
