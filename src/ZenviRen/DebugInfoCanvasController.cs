using Melvezo;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;

namespace ZenviRen
{
    /// <summary>
    /// The debug info shown over the game (frame rate, memory in use, build version), toggled
    /// from the debug menus. The canvas is made on the first toggle.
    /// </summary>
    public class DebugInfoCanvasController : Module
    {
        GameObject canvas;
        Text infoText;

        public bool IsDisplaying
        {
            get { return canvas != null && canvas.activeSelf; }
        }

        public void ToggleDisplay()
        {
            if (canvas == null)
            {
                canvas = new GameObject("DebugInfoCanvas", typeof(Canvas));
                Object.DontDestroyOnLoad(canvas);
                infoText = canvas.AddChild("Info").AddComponent<Text>();
                canvas.SetActive(false);
            }
            canvas.SetActive(!canvas.activeSelf);
        }

        public override void Update()
        {
            if (!IsDisplaying)
                return;

            var fps = Time.unscaledDeltaTime > 0f ? 1f / Time.unscaledDeltaTime : 0f;
            infoText.text = string.Format("FPS {0:F1}\nMemory {1:N0} KB\nVersion {2}",
                fps, Profiler.GetTotalAllocatedMemoryLong() / 1024, Application.version);
        }

        public override void OnUnregistering()
        {
            if (canvas != null)
                Object.Destroy(canvas);
        }
    }
}
