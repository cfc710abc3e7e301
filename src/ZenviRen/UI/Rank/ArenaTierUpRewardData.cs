/*
 * Scroll item payload that pairs a PVP tier with whether it is the player's current tier.
 */
using ZenviRen.Data;

namespace ZenviRen.UI.Rank
{
    public class ArenaTierUpRewardData : IScrollItemData
    {
        public PVPTierData TierData;
        public bool IsCurrent;
    }
}
