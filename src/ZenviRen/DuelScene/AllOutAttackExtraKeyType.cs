namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Default is 0, so an unset key reads as Default; every later key takes its number from its
    /// position.
    /// </summary>
    public enum AllOutAttackExtraKeyType
    {
        /// <summary>
        /// 初期値
        /// </summary>
        Default,
        /// <summary>
        /// 開始演出表示フラグ
        /// </summary>
        ShowInitiation,
        /// <summary>
        /// リーダー移動関連
        /// </summary>
        LeaderMove,
        /// <summary>
        /// リーダー浮遊関連
        /// </summary>
        LeaderRising,
        /// <summary>
        /// リーダーフォーカス演出用のスピーチバブルスケール
        /// </summary>
        LeaderFocusSpeechBubbleScale,
        /// <summary>
        /// リーダーフォーカス演出用のスピーチバブル座標X
        /// </summary>
        LeaderFocusSpeechBubbleOffsetX,
        /// <summary>
        /// リーダーフォーカス演出用のスピーチバブル座標Y
        /// </summary>
        LeaderFocusSpeechBubbleOffsetY,
        /// <summary>
        /// カットイン演出用のスピーチバブルスケール
        /// </summary>
        CharacterCutInSpeechBubbleScale,
        /// <summary>
        /// カットイン演出用のスピーチバブル座標X
        /// </summary>
        CharacterCutInSpeechBubbleOffsetX,
        /// <summary>
        /// カットイン演出用のスピーチバブル座標Y
        /// </summary>
        CharacterCutInSpeechBubbleOffsetY,
        /// <summary>
        /// 攻撃命中時の擬音オフセット
        /// </summary>
        HitOnLeaderOnomatopoeicOffset,
        /// <summary>
        /// 攻撃命中時の擬音スケール
        /// </summary>
        HitOnLeaderOnomatopoeicScale,
        /// <summary>
        /// 攻撃回数オフセットX
        /// </summary>
        AttackCounterOffsetX,
        /// <summary>
        /// 攻撃回数オフセットY
        /// </summary>
        AttackCounterOffsetY,

        /// <summary>
        /// These continue from 14, after AttackCounterOffsetY at 13; adding a key above shifts
        /// them.
        /// </summary>
        DelayBeforeShowCharacterCutInSpeechBubble,
        CharacterCutInCloseSpeechBubbleTime,
        DelayAfterCharacterCutInSpeechBubbleClosed,

        /// <summary>
        /// Slow-motion start and end are two separate keys, 19 and 20.
        /// </summary>
        CharacterCutInTimelinePauseTime,
        CharacterCutInDurationPerCharacter,
        CharacterCutInSlomoStartTime,
        CharacterCutInSlomoEndTime,

        /// <summary>
        /// ALLアウタックリザルトの高さ調整係数
        /// </summary>
        AllOutAttackResolutionHeightAdaptiveFactor,
        /// <summary>
        /// 集団カットイン演出prefabの接頭辞
        /// </summary>
        AllOutAttackGroupCutInPrefabPrefix,
    }
}
