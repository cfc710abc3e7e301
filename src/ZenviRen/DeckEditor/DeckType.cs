namespace ZenviRen.DeckEditor
{
    /// <summary>
    /// Default is 0, so an unset DeckType is Default.
    /// </summary>
    public enum DeckType
    {
        /// <summary>
        /// デフォルト設定
        /// </summary>
        Default,
        /// <summary>
        /// ラボアリーナ専用: トレーニングモード
        /// </summary>
        Laboratory_Arena,
        /// <summary>
        /// ラボアリーナ専用: ロワイヤルモード
        /// </summary>
        Laboratory_Roulette,
    }
}
