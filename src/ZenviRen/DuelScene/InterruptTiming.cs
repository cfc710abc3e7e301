namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 割り込みを行うたいみんぐ
    /// </summary>
    public enum InterruptTiming
    {
        /// <summary>
        /// 攻撃開始時
        /// </summary>
        FirstAttack,
        /// <summary>
        /// 攻撃ダメージ計算時
        /// </summary>
        SecondAttack,
        /// <summary>
        /// 攻撃終了時
        /// </summary>
        LastAttack,
    }
}
