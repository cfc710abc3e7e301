namespace ZenviRen.Data
{
    /// <summary>
    /// A tier of ranked PVP, from Index 0 (the lowest) up. Trophy is how many wins a promotion
    /// needs; StreakBonus the extra trophies of a winning streak.
    /// </summary>
    public class PVPTierData
    {
        public string Name;
        public int Index;
        public string DisplayName;
        public string DisplayNameKey;
        public string Icon;
        public string Image;
        public int Trophy;
        public int StreakBonus;
        public string WinRewardName;
        public string PromoteRewardName;
        /// <summary>
        /// The battlefield image of the tier's ranked duels; none keeps the scene's own.
        /// </summary>
        public string BattlefieldBackground;
    }
}
