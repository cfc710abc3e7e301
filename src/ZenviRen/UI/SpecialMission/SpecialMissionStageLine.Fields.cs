using UnityEngine;

namespace ZenviRen.UI.SpecialMission
{
    partial class SpecialMissionStageLine
    {
        /// <summary>
        /// The line lit and unlit, found under it by name.
        /// </summary>
        private Transform lineHorizontal_On;
        private Transform lineHorizontal_Off;
    }
}
