namespace ZenviRen.DuelScene
{
    /// <summary>
    /// バトルライン擬音エフェクト表示タイプ
    /// </summary>
    public enum AllOutAttackOnomatopoeicPrefabType
    {
        /// <summary>
        /// タイムライン
        /// </summary>
        Timeline,
        /// <summary>
        /// エフェクト
        /// </summary>
        Effect,
    }
}
