/*
 * Copies each engine log message into a bounded queue and mirrors the queue into a Text. The Text
 * sits on a canvas that survives scene loads and is built lazily on the first toggle.
 */
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen
{
    /// <summary>
    /// The engine log's last lines shown over the game, toggled from the debug menus. Lines are
    /// kept from the first toggle on.
    /// </summary>
    public static class LogCanvasController
    {
        const int MAX_LINES = 50;

        static readonly Queue<string> lines = new Queue<string>();
        static GameObject canvas;
        static Text logText;

        public static bool IsDisplaying
        {
            // Unity's overloaded null check makes a destroyed canvas read as not displaying.
            get { return canvas != null && canvas.activeSelf; }
        }

        public static void ToggleDisplay()
        {
            if (canvas == null)
            {
                canvas = new GameObject("LogCanvas", typeof(Canvas));
                Object.DontDestroyOnLoad(canvas);
                logText = canvas.AddChild("Log").AddComponent<Text>();
                logText.text = string.Join("\n", lines);
                // The canvas starts inactive so the toggle below turns it on for this first call.
                canvas.SetActive(false);
                // Removing the handler first means it is never subscribed twice.
                Application.logMessageReceived -= OnLogMessage;
                Application.logMessageReceived += OnLogMessage;
            }
            canvas.SetActive(!canvas.activeSelf);
        }

        static void OnLogMessage(string condition, string stackTrace, LogType type)
        {
            lines.Enqueue("[" + type + "] " + condition);
            // Drops the oldest lines so that at most MAX_LINES (50) remain; the 51st message
            // evicts the first.
            while (lines.Count > MAX_LINES)
                lines.Dequeue();
            if (logText != null)
                logText.text = string.Join("\n", lines);
        }
    }
}
