namespace ZenviRen.Data
{
    /// <summary>
    /// 弾着時動作
    /// </summary>
    public enum FireAction
    {
        /// <summary>
        /// Floating is 0 and the default.
        /// </summary>
        Floating,   // 浮いた
        Rebound,   // 跳ねた
    }
}
