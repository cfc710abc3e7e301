/*
 * Each method passes its message straight to the engine's Debug log at the matching level, with no
 * filtering or buffering.
 */
using System;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// Framework log, written to the engine log.
    /// </summary>
    public static class Trace
    {
        public static void Info(string message)
        {
            Debug.Log(message);
        }

        public static void Warning(string message)
        {
            Debug.LogWarning(message);
        }

        public static void Error(string message)
        {
            Debug.LogError(message);
        }

        public static void Error(string format, params object[] args)
        {
            // string.Format runs first, so a format whose placeholders exceed args throws
            // FormatException before anything is logged.
            Debug.LogError(string.Format(format, args));
        }

        public static void Exception(Exception e)
        {
            Debug.LogException(e);
        }
    }
}
