using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// The engine clocks the framework counts with.
    /// </summary>
    public static class TimeEx
    {
        /// <summary>
        /// Game time, which stops with the game.
        /// </summary>
        public static float Time { get { return UnityEngine.Time.time; } }

        /// <summary>
        /// Real seconds since the program started.
        /// </summary>
        public static float RealtimeSinceStartup { get { return UnityEngine.Time.realtimeSinceStartup; } }
    }
}
