using UnityEngine;

namespace ZenviRen.DailyMission
{
    public partial class DailyMissionPopup
    {
        /// <summary>
        /// The notice shown instead of the list when no mission is offered.
        /// </summary>
        [SerializeField]
        GameObject noData;
    }
}
