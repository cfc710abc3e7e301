namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 演出prefabの種類
    /// </summary>
    public enum AllOutAttackSequencePrefabType
    {
        /// <summary>
        /// デフォルト
        /// </summary>
        Default,
        /// <summary>
        /// リーダー移動演出の最前面ライン
        /// </summary>
        LeaderMove_FrontParticle,
        /// <summary>
        /// リーダー移動演出の最背面ライン
        /// </summary>
        LeaderMove_BackParticle,
        /// <summary>
        /// カメラ移動
        /// </summary>
        CameraMove,
        /// <summary>
        /// リーダーフォーカス演出
        /// </summary>
        LeaderFocus,
        /// <summary>
        /// 左側カットインエリア演出
        /// </summary>
        LeftCutIn,
        /// <summary>
        /// 右側カットインエリア演出
        /// </summary>
        RightCutIn,
        /// <summary>
        /// キャラクターカットイン演出
        /// </summary>
        CharacterCutIn,
        /// <summary>
        /// アタックカウント演出
        /// </summary>
        AttackCount,
        /// <summary>
        /// エナジーアップ演出
        /// </summary>
        EnergyUp,
        /// <summary>
        /// エナジーダウン演出
        /// </summary>
        EnergyDown,
        /// <summary>
        /// 強制演出中の視界を狭める演出
        /// </summary>
        HideScreen,
        /// <summary>
        /// ラストキャラもしくはリーダーアタック演出
        /// </summary>
        FinishShot,
        /// <summary>
        /// 集中線演出
        /// </summary>
        SpeedLine,
    }
}
