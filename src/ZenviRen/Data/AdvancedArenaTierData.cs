/*
 * Read-only definition of one advanced arena tier, filled field by field by Newtonsoft.Json. It
 * implements IScrollItemData so tiers can go straight into a scroll list.
 */
using System;
using ZenviRen.UI;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    [JsonObject(MemberSerialization.Fields)]
    public class AdvancedArenaTierData : IScrollItemData
    {
        public readonly string Name;
        public readonly string Category;
        public readonly int Index;

        public readonly string DisplayName;
        public readonly string Icon;

        public readonly int ScoreMinRange;
        public readonly int ScoreMaxRange;

        public readonly int WinScore;
        public readonly int LoseScore;
        public readonly int ResetScore;

        public readonly string SeasonRewardName;

    }
}
