namespace ZenviRen.Protocol
{
    /// <summary>
    /// PVP 対戦結果の種類.
    /// </summary>
    public enum PVPResult
    {
        /// <summary>
        /// 勝利
        /// </summary>
        Win, 
        /// <summary>
        /// 敗北
        /// </summary>
        Lose, 
        /// <summary>
        /// 降伏
        /// </summary>
        Concede, 
        /// <summary>
        /// Count is 3, one past Concede; keep it last.
        /// </summary>
        Count,
    }
}
