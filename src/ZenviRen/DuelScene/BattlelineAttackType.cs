namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Only the first member is numbered explicitly; the rest follow 1 to 8 in order, so
    /// UseSmashOnomatopoeic is 8.
    /// </summary>
    public enum BattlelineAttackType
    {
        /// <summary>
        /// 演出を明示的に指定
        /// </summary>
        UseLeaderPopup = 0,
        /// <summary>
        /// グループ用パネルを利用
        /// </summary>
        UseGroupPanel,
        /// <summary>
        /// 両隣からのカットイン演出を利用
        /// </summary>
        UseSideCutIn,
        /// <summary>
        /// ラスト用テプレートを演出を利用
        /// </summary>
        UseLastCharacterPanel,
        /// <summary>
        /// 擬音演出の利用
        /// </summary>
        UseOnomatopoeicEffect,
        /// <summary>
        /// 開始演出の際に擬音演出を利用
        /// </summary>
        UseInitiationOnomatopoeic,
        /// <summary>
        /// 攻撃回数表示の利用
        /// </summary>
        UseAttackCount,
        /// <summary>
        /// 攻撃回数表示の擬音演出の利用
        /// </summary>
        UseAttackCountOnomatopoeic,
        /// <summary>
        /// 最終攻撃の際に擬音演出を利用
        /// </summary>
        UseSmashOnomatopoeic,
    }
}
