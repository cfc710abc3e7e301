namespace ZenviRen.Presentation
{
    /// <summary>
    /// 点滅エフェクトタイプ
    /// </summary>
    public enum TargetBlinkType
    {
        /// <summary>
        /// 黄色発行する点滅エフェクト
        /// </summary>
        Effect,
        /// <summary>
        /// 白色で点滅するエフェクト
        /// </summary>
        White,
        /// <summary>
        /// 赤色で点滅するエフェクト
        /// </summary>
        Hit,
        /// <summary>
        /// 点滅しない設定
        /// </summary>
        None,
    }
}
