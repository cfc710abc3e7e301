using Melvezo;
using UnityEngine;

namespace ZenviRen.UI
{
    public partial class VictoryRewardGroup
    {
        /// <summary>
        /// The template of one reward (its RewardIcon and count Text), copied per reward.
        /// </summary>
        [SceneObject("./RewardItem")] private GameObject rewardItem;
    }
}
