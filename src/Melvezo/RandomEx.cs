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
    }
}
