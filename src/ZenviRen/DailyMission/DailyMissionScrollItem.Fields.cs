using UnityEngine;

namespace ZenviRen.DailyMission
{
    public partial class DailyMissionScrollItem
    {
        /// <summary>
        /// The reward icon copied into the rewards group once per kind of reward.
        /// </summary>
        [SerializeField]
        GameObject rewardsItemPrefab;
    }
}
