namespace Melvezo
{
    /// <summary>
    /// One random source shared by the game's non-duel choices (shuffles, presentation picks).
    /// </summary>
    public static class RandomEx
    {
        public static readonly System.Random Random = new System.Random();

        /// <summary>
        /// True or false, one in two.
        /// </summary>
        public static bool CoinToss()
        {
            return Random.Next(2) == 0;
        }

        /// <summary>
        /// True with the chance given in percent, as the game's rates are (50: one in two; 100 or
        /// more: always; 0 or less: never).
        /// </summary>
        public static bool RandomResult(float ratePercent)
        {
            return Random.NextDouble() * 100.0 < ratePercent;
        }
    }
}
