using UnityEngine;

namespace ZenviRen.UI.SpecialMission
{
    partial class SpecialMissionStageIcon
    {
        /// <summary>
        /// The icon's layers by state, found under it by name.
        /// </summary>
        private CanvasGroup current;
        private CanvasGroup locked;
        private CanvasGroup unlocked;
    }
}
