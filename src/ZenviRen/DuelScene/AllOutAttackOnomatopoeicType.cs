namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 擬音の種類
    /// </summary>
    public enum AllOutAttackOnomatopoeicType
    {
        /// <summary>
        /// BLAM
        /// </summary>
        Blam,
        /// <summary>
        /// WHAM
        /// </summary>
        Wham,
        /// <summary>
        /// BOOOOM
        /// </summary>
        Boooom,
        /// <summary>
        /// SMASH
        /// </summary>
        Smash,
        /// <summary>
        /// KO
        /// </summary>
        KO,
        /// <summary>
        /// PERFECT
        /// </summary>
        Perfect,
        /// <summary>
        /// BATTLE LINE INCOMING...
        /// </summary>
        BattleLineIncoming,
        /// <summary>
        /// BATTLE LINE INITIATED
        /// </summary>
        BattleLineInitiated,
        /// <summary>
        /// BATTLE LINES
        /// </summary>
        BattleLines,
    }
}
