namespace ZenviRen.Data {
    /// <summary>
    /// ステージの体感難易度.
    /// 数値が大きいほど難しい.
    /// </summary>
    public enum StageDifficulty {
        /// <summary>
        /// Larger means harder, so a new difficulty must go where its number keeps that order.
        /// </summary>
        Normal,
        Hard,
        VeryHard,
    }
}
