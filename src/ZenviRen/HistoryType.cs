namespace ZenviRen
{
    /// <summary>
    /// The first keys the duel records a player's actions under (HistoryModule).
    /// </summary>
    public static class HistoryType
    {
        public const string Recruit = "Recruit";
        public const string ActionCard = "ActionCard";
    }
}
