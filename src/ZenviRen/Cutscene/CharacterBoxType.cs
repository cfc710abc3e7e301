namespace ZenviRen.Cutscene
{
    public enum CharacterBoxType
    {
        /// <summary>
        /// World kinds take 0 to 6 and Battlefield kinds 7 to 12; adding a World kind shifts every
        /// Battlefield value.
        /// </summary>
        World1Duo,  // 平地(横1列2人)
        World1TrioLeftWeighted,  // 平地 3人 左側大きい
        World1TrioRightWeighted,  // 平地 3人 右側大きい
        World2Duo, // 平地 上俯瞰 横1列2人
        World2Trio, // 平地 上俯瞰 横1列3人
        World3,   // 足場
        World4, // 足場 上俯瞰
        Battlefield1Duo, // 戦場 正面横1列2人
        Battlefield1Trio, // 戦場 正面横1列3人
        Battlefield2Duo,// 戦場 下俯瞰横1列2人
        Battlefield2Trio, // 戦場 下俯瞰横1列3人
        Battlefield3, // 戦場 奈落
        Battlefield4, // 戦場 奈落 後方から引いて
    }
}
