namespace ZenviRen.AssetBundle
{
    /// <summary>
    /// カードデータ画像の解像度レベルを定義した列挙型
    /// </summary>
    public enum CardDataImageResolution
    {
        /// <summary>
        /// Values are explicit and spaced: Low is 0 and High is 10, so a level added between them
        /// needs no renumbering.
        /// </summary>
        Low = 0, // 低解像度
        Mid = 5,
        High = 10,   // 高解像度
    }
}
