namespace EvtaRel.Duel
{
    public static class DuelConstant
    {
        /// <summary>
        /// A defender strikes back with this share of its attack.
        /// </summary>
        public const float DefenderCounterRatio = 0.5f;

        public const int InitialHandCount = 4;

        /// <summary>
        /// The draw phase fills the hand up to this many cards.
        /// </summary>
        public const int MaxHandCount = 4;

        public const int MaxResourceCount = 10;

        /// <summary>
        /// Resource the turn player gains when a turn begins.
        /// </summary>
        public const int ResourcePerTurn = 1;

        /// <summary>
        /// Shards each dropped cosmic cube holds.
        /// </summary>
        public const int ShardsPerCube = 1;

        /// <summary>
        /// An exhausted character (one that has attacked in a battle line) keeps this percent of
        /// its attack.
        /// </summary>
        public const int ExhaustedAttackPercent = 50;
    }
}
