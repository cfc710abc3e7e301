namespace ZenviRen.DuelScene
{
    /// <summary>
    /// バトルライン演出種別
    /// </summary>
    public enum AllOutAttackGroupCutInType
    {
        /// <summary>
        /// TypeA集団カットイン
        /// </summary>
        TypeA = 1,
        /// <summary>
        /// TypeB集団カットイン
        /// </summary>
        TypeB = 2,
        /// <summary>
        /// TypeC集団カットイン
        /// </summary>
        TypeC = 3,
        /// <summary>
        /// TypeD集団カットイン
        /// </summary>
        TypeD = 4,
        /// <summary>
        /// TypeE集団カットイン
        /// </summary>
        TypeE = 5,
        /// <summary>
        /// TypeF集団カットイン
        /// </summary>
        TypeF = 6,
        /// <summary>
        /// TypeG集団カットイン
        /// </summary>
        TypeG = 7,
        /// <summary>
        /// TypeH集団カットイン
        /// </summary>
        TypeH = 8,
        /// <summary>
        /// TypeI集団カットイン
        /// </summary>
        TypeI = 9,
        /// <summary>
        /// TypeJ集団カットイン
        /// </summary>
        TypeJ = 10,
        /// <summary>
        /// TypeK集団カットイン
        /// </summary>
        TypeK = 11,
        /// <summary>
        /// TypeL集団カットイン
        /// </summary>
        TypeL = 12,
    }
}
