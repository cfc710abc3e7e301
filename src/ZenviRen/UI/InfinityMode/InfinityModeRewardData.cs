/*
 * Reward row data for one stage: whether it is current, and whether first-clear rewards apply.
 */
using ZenviRen.Data;

namespace ZenviRen.UI.InfinityMode
{
    public class InfinityModeRewardData : IScrollItemData
    {
        public InfinityStageData StageData;
        public bool IsCurrent;
        public bool IsFirstReward;
    }
}
