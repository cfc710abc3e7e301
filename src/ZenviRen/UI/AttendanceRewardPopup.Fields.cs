using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.UI
{
    public partial class AttendanceRewardPopup
    {
        /// <summary>
        /// The reward slots of the day shown.
        /// </summary>
        List<GameObject> rewards;

        /// <summary>
        /// The row copied for every three slots.
        /// </summary>
        [SerializeField]
        GameObject slotSample;
    }
}
