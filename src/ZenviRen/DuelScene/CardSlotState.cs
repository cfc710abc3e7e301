namespace ZenviRen.DuelScene
{
    /// <summary>
    /// カードスロットの状態種類
    /// </summary>
    public enum CardSlotState
    {
        /// <summary>
        /// Standard is 0, the value a field of this type holds until set.
        /// </summary>
        Standard,           // スタンダード表示
        Selected,           // 選択中表示
        Neighboring,        // 隣接表示        [初期指定]
        BackSide,           // 裏面表示
        Clear,              // リソースなど裏面状態
    }
}
