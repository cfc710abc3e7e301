namespace ZenviRen.Protocol
{
    /// <summary>
    /// カード上昇情報タイプ
    /// </summary>
    public enum CardLevelUpDataCategory
    {
        /// <summary>
        /// お金による上昇
        /// </summary>
        Gold,
        /// <summary>
        /// カード枚数による上昇
        /// </summary>
        Card,
        /// <summary>
        /// 経験値による上昇
        /// </summary>
        Exp,
        /// <summary>
        /// Count is 3, the number of categories; keep it last.
        /// </summary>
        Count,
    }
}
