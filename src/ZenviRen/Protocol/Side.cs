namespace ZenviRen.Protocol
{
    /// <summary>
    /// 陣営
    /// </summary>
    public enum Side
    {
        /// <summary>
        /// 総合
        /// </summary>
        General,
        /// <summary>
        /// コズミック
        /// </summary>
        Cosmic,
        /// <summary>
        /// エンハンスド
        /// </summary>
        Enhanced,
        /// <summary>
        /// テック
        /// </summary>
        Tech,
        /// <summary>
        /// ミスティック
        /// </summary>
        Mystic,
        /// <summary>
        /// Count is 5, one past Mystic, with General at 0; new sides go above it.
        /// </summary>
        Count,
    }
}
