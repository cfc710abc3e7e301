namespace ZenviRen.Protocol
{
    /// <summary>
    /// One opponent of the trial ladder, as the server lists them in the trial row's
    /// opponentDecks (a JSON array): the user's name, level and deck (DeckInfo as JSON).
    /// </summary>
    public class TrialOpponent
    {
        public string userName;
        public int level;
        public string deck;
    }
}
