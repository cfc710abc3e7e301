// Stand-in for the game's server: the deck rules that starting a duel checks.
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    public static class Decks
    {
        /// <summary>
        /// The decks a user may keep, as the client's deck list shows them ("n/10").
        /// </summary>
        public const int SlotCount = 10;

        /// <summary>
        /// The card slots of a deck.
        /// </summary>
        public const int CardCount = 12;

        /// <summary>
        /// The deck in the slot, if its leader and every card are the user's.
        /// </summary>
        public static JObject RequireUsable(ServerUser user, int deckIndex)
        {
            if (deckIndex < 0 || deckIndex >= SlotCount)
            {
                throw new LogicException("INVALID_DECK_INDEX");
            }
            var deck = user.Document.Read("deck", deckIndex.ToString());
            if (deck == null || user.Document.Read("leader", (string)deck["leaderName"] ?? "") == null)
            {
                throw new LogicException("INVALID_DECK");
            }
            var cards = deck["cardNames"] as JArray;
            if (cards == null || cards.Count == 0)
            {
                throw new LogicException("INVALID_DECK");
            }
            foreach (var card in cards)
            {
                if (user.Document.Read("card", (string)card) == null)
                {
                    throw new LogicException("INVALID_DECK");
                }
            }
            return deck;
        }
    }
}
