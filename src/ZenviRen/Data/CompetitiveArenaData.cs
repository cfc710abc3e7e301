namespace ZenviRen.Data
{
    /// <summary>
    /// A tier of the ranking arena, from Index 0 (the lowest) up: its score range, the reward
    /// given at the season's end and the score a season reset leaves.
    /// </summary>
    public class CompetitiveArenaData
    {
        public string Name;
        public int Index;
        public string DisplayName;
        public string Icon;
        public int RangeMin;
        public int RangeMax;
        public string SeasonRewardName;
        public int SeasonResetScore;
    }
}
