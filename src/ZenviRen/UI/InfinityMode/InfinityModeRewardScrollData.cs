/*
 * Plain data for one reward list row, holding the stage data, its wave number and two flags, with
 * no logic.
 */
using ZenviRen.Data;
using ZenviRen.UI.InfinityMode;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.InfinityMode
{
    public class InfinityModeRewardScrollData : IScrollItemData
    {
        public InfinityStageData StageData;
        public bool IsCurrent;
        public bool IsFirstReward;
        public int WaveNumber;

    }
}
