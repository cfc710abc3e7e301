namespace ZenviRen.Data
{
    /// <summary>
    /// 攻撃する演出の後退タイプ
    /// </summary>
    public enum BackstepType
    {
        /// <summary>
        /// Backstep is 0 and the default.
        /// </summary>
        Backstep,
        Floating,
    }
}
