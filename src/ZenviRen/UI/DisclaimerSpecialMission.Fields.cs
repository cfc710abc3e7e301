using UnityEngine;

namespace ZenviRen.UI
{
    public partial class DisclaimerSpecialMission
    {
        [SerializeField] private CanvasGroup canvasGroup;

        /// <summary>
        /// Shown once: later openings of the screen skip the notice.
        /// </summary>
        private static bool isShowed;
    }
}
